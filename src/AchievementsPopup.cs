/*
 * Builds a scrollable list of every configured achievement, then auto-scrolls through the rows
 * that are unlocked but not yet seen and plays each row's unlock. Open reads the layout spacing
 * and sets up the slot spawner and scroller, then starts OpenCoroutine. That coroutine rebuilds
 * the rows, wires selection neighbours, waits a frame, refreshes the rows and starts
 * StartAutoScroll. User scrolling is locked through SetScrollRect while the list scrolls itself.
 * HandleUnlockAll cuts the sequence short and plays every remaining unlock at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsPopup : ScrollableListPopup
{
    public RectTransform achievementRowParent;
    public RectTransform maskRectTransform;
    public ScrollRect scrollRect;
    private List<AchievementsPopupRow> _rows = new List<AchievementsPopupRow>();

    public float scrollSpeed = 5f;
    /// <summary>
    /// Gap between rows, taken from the parent's VerticalLayoutGroup; it is left unchanged when
    /// there is no such group, and ScrollToRow uses it to place each row.
    /// </summary>
    private float rowSpacing;
    private Coroutine _scrollCoroutine;
    private ISelectableSlotSpawner _selectableSlotSpawner;
    private IRectScroller _rectScroller;

    public override void Open()
    {
        base.Open();

        VerticalLayoutGroup achievementLayoutGroup = achievementRowParent.GetComponent<VerticalLayoutGroup>();
        if (achievementLayoutGroup != null)
        {
            rowSpacing = achievementLayoutGroup.spacing;
        }

        _selectableSlotSpawner = new AchievementsSelectableSlotSpawner();
        _rectScroller = GetComponent<IRectScroller>();
        _rectScroller.Init();

        M.CFG.achievementConfig.FixAchievements();
        StartCoroutine(OpenCoroutine());
    }

    private IEnumerator OpenCoroutine()
    {
        List<Achievement> achievementsList = GetAllAchievements();
        // The template is enabled only while it is cloned, so the copies start active; it is
        // hidden again once all copies exist.
        rowTemplate.SetActive(true);
        // Rows from an earlier opening are destroyed first, so reopening does not duplicate them.
        for (int i = 0; i < _rows.Count; i++)
        {
            Destroy(_rows[i].gameObject);
        }
        _rows.Clear();

        foreach (Achievement achievement in achievementsList)
        {
            achievement.UpdateState(true);
            AchievementsPopupRow row = 
                Instantiate(rowTemplate, achievementRowParent).GetComponent<AchievementsPopupRow>();
            row.Init(achievement, false);
            _rows.Add(row);
        }

        rowTemplate.SetActive(false);

        InitializeSelectableMap();

        // Waiting one frame gives the freshly instantiated rows a frame of Unity updates before
        // UpdateState fires animator triggers on them.
        yield return null;

        for (int i = 0; i < _rows.Count; i++)
        {
            _rows[i].UpdateState(false);
        }

        Vector3 position = achievementRowParent.localPosition;
        // Resets the list to the top before the auto-scroll starts.
        achievementRowParent.localPosition = new Vector3(position.x, 0f, position.z);
        StartCoroutine(StartAutoScroll());
    }

    private void InitializeSelectableMap()
    {
        SelectableMap map = GetComponentInChildren<SelectableMap>();

        _selectableSlotSpawner.SpawnSlots(_rows);
        _selectableSlotSpawner.AssignNeighbours(_rows);

        // Selection starts on the first row; this reads _rows[0], so the config needs at least one
        // achievement.
        map.currentSlot = _rows[0].GetComponent<SelectableSlot>();
    }

    public IEnumerator ScrollToRow(AchievementsPopupRow row, bool handleUnlock)
    {
        int rowIndex = GetRowIndex(row);
        // Assumes all rows have the same height. With spacing 10 and row height 90, the row at
        // index 3 targets y = 300, clamped between 0 and the content height.
        float targetY = (rowSpacing + row.GetHeight()) * rowIndex;
        targetY = Mathf.Clamp(targetY, 0f, achievementRowParent.sizeDelta.y);
        // Real time is used, so the scroll runs at the same speed whatever Time.timeScale is.
        float startTime = Time.realtimeSinceStartup;
        // Duration grows with distance: moving 600 units at scrollSpeed 5 takes 600 / 100 / 5 =
        // 1.2 seconds. A distance of zero gives zero duration, and the loop is skipped.
        float overtime = 
            Mathf.Abs(achievementRowParent.localPosition.y - targetY) / 100/ scrollSpeed;
        Vector3 start = new Vector3(0f, achievementRowParent.localPosition.y, 0);
        Vector3 destination = new Vector3(0f, targetY, 0);

        while (Time.realtimeSinceStartup < startTime + overtime)
        {
            achievementRowParent.localPosition = 
                Vector3.Slerp(start, destination, (Time.realtimeSinceStartup - startTime) / overtime);
            yield return null;
        }

        Vector3 finalPosition = achievementRowParent.localPosition;
        // Snaps to targetY exactly, because the last loop step can stop short of the end of the
        // interpolation.
        achievementRowParent.localPosition = new Vector3(finalPosition.x, targetY, finalPosition.z);

        if (handleUnlock)
        {
            // Waits for the row's unlock sequence, so the next scroll starts only after it ends.
            yield return StartCoroutine(row.HandleUnlock());
        }
    }

    public void HandleUnlockAll()
    {
        List<AchievementsPopupRow> unseenAchievementRows = GetUnseenAchievementRows();
        // When nothing is pending, a running auto-scroll is left untouched.
        if (unseenAchievementRows.Count == 0)
        {
            return;
        }
        // Stops the auto-scroll and any ScrollToRow in progress, then starts every pending unlock
        // in parallel and unlocks user scrolling.
        StopAllCoroutines();
        SetScrollRect(false);

        foreach (AchievementsPopupRow row in unseenAchievementRows)
        {
            StartCoroutine(row.HandleUnlock());
        }
    }

    public IEnumerator StartAutoScroll()
    {
        SetScrollRect(true);
        // The unseen list is taken once, at the start. Rows are visited in list order, with a
        // one-second pause between them but none after the last.
        List<AchievementsPopupRow> unseenAchievementRows = GetUnseenAchievementRows();

        float waitTime = 1f;
        for(int i = 0; i < unseenAchievementRows.Count; i++)
        {
            yield return StartCoroutine(ScrollToRow(unseenAchievementRows[i], true));

            if(i < unseenAchievementRows.Count - 1)
            {
                yield return new WaitForSeconds(waitTime);
            }
        }

        SetScrollRect(false);
    }

    private void SetScrollRect(bool locked)
    {
        // When locked is true, the scrollbar is disabled and the scroll area stops receiving
        // raycasts, so user input cannot move the list while it scrolls itself.
        scrollbar.interactable = !locked;
        scrollRect.GetComponent<CanvasGroup>().blocksRaycasts = !locked;
    }


    private int GetRowIndex(AchievementsPopupRow row)
    {
        for (int i = 0; i < _rows.Count; i++)
        {
            if (_rows[i] == row)
            {
                return i;
            }
        }

        // Returns -1 when the row is not in _rows; ScrollToRow then computes a negative target,
        // which its clamp raises to 0.
        return -1;
    }

    private List<Achievement> GetAllAchievements()
    {
        List<Achievement> achievements = new List<Achievement>();
        // Copies the config collection into a new list, so the rows are built from a snapshot.
        foreach (var achievement in M.CFG.achievementConfig.achievements)
        {
            achievements.Add(achievement);
        }
        return achievements;
    }

    private List<AchievementsPopupRow> GetUnseenAchievementRows()
    {
        List<AchievementsPopupRow> unseenRows = new List<AchievementsPopupRow>();

        for (int i = 0; i < _rows.Count; i++)
        {
            // A row counts as unseen when its progress has reached a stage but Seen is not yet
            // set; Seen is set at the end of the row's unlock.
            if (_rows[i].Unlocked && !_rows[i].Seen)
            {
                unseenRows.Add(_rows[i]);
            }
        }

        return unseenRows;
    }
}
