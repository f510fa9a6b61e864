/*
 * Fills a scrollable popup with one LevelMenuRow per level-sheet entry whose type is not "CS".
 * Rows already under the layout group are reused in order, and extra rows are cloned from
 * rowTemplate. Each row gets a display name, with blank/"TM" entries and "ML" entries numbered
 * separately. After filling, the scrollbar is reset and the per-row scroll step is recomputed.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelPopup : ScrollableListPopup 
{
    public UnityEngine.UI.VerticalLayoutGroup layoutGroup;
    RectTransform _layoutRectTransform;
    List<LevelMenuRow> _rowList;
	
	public override void Open ()
    {
		base.Open ();

        // The transform and row list are cached on the first open; later opens reuse them.
        if (_layoutRectTransform == null)
        {
            _layoutRectTransform = layoutGroup.GetComponent<RectTransform>();
        }

       if (_rowList == null)
        {
            _rowList = new List<LevelMenuRow>(layoutGroup.transform.GetComponentsInChildren<LevelMenuRow>());
        }
       
        _layoutRectTransform.localPosition = Vector3.zero;
        var currentIndex = 0;
        int mlIndex = 0;
        int tmIndex = 0;
		foreach (string levelKey in M.MM.LevelSheet.rows.Keys)
        {
			if (M.MM.LevelSheet.rows [levelKey].type == "CS") {
				continue;
			}
          
            currentIndex ++;

            LevelMenuRow row;
            // currentIndex is 1-based, so the first level uses _rowList[0]. Surplus rows from
            // earlier opens are left as they were.
            if (currentIndex <= _rowList.Count)
            {
                row = _rowList[currentIndex - 1];
            }
            else
            {
                row = Instantiate(rowTemplate).GetComponent<LevelMenuRow>();
                row.transform.SetParent(layoutGroup.transform, false);
                _rowList.Add(row);
            }
            string levelName = "";
            // Blank and "TM" types share one counter, so keys typed "", "ML", "TM" are named
            // "Level 1", "ML 1", "Level 2". Any other type gets an empty name.
            if (M.MM.LevelSheet.rows[levelKey].type == "" || M.MM.LevelSheet.rows[levelKey].type == "TM")
            {
                tmIndex++;
                levelName = "Level " + tmIndex;
            }
            else if(M.MM.LevelSheet.rows[levelKey].type == "ML")
            {
                mlIndex++;
                levelName = "ML " + mlIndex;
            }
            MainManager.SplitLevelID(levelKey, out int locationNumber, out int levelNumber);
            row.Init(locationNumber.ToString(), levelNumber.ToString(), levelName);
		
		}
		scrollbar.value = 1;
        UpdateButtons();
        // Each row in the list gets an equal share of the scroll range, so 20 rows give 0.05.
        _scrollPerRow = 1.0f / _rowList.Count;
	}
}
