/*
 * Score label with an extra title text that fades together with the score. It returns itself to
 * the bonus pool or the warning pool, as chosen by its serialized type.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusLabel : ScoreLabel
{
    public enum Type { Bonus, Warning }

    [SerializeField]
    private Type _type;

    public Text title;

    public void Show(string titleText, string score)
    {
        title.text = titleText;
        Show(score);
    }

    protected override void UpdateAlpha(float value)
    {
        Color c = title.color;
        c.a = value;
        title.color = c;

        base.UpdateAlpha(value);
    }

    /// <summary>
    /// The serialized _type alone picks the pool, so it has to match the pool the label was taken
    /// from.
    /// </summary>
    protected override void ReturnToPool()
    {
        switch (_type)
        {
            case Type.Bonus:
                M.UI.scoreLabelCanvas.bonusLabelPool.ReturnToPool(this);
                break;
            case Type.Warning:
                M.UI.scoreLabelCanvas.warningLabelPool.ReturnToPool(this);
                break;
        }
    }
}
