/*
 * A mode dialog with two checkboxes that keep each other opposite. The result is 0 for casual and
 * 1 for advanced, and Start ticks casual. OK closes the dialog, and the caller reads the result.
 */
using UnityEngine;

public class ModeSelect : RequestDialog<int>
{
    public CheckBox m_CasualCheck;
    public CheckBox m_AdvancedCheck;
    public Button m_OkButton;
    
    [SerializeField]private TextMesh m_regular_details;
    [SerializeField]private TextMesh m_expert_details;

    public ModeSelect() : base() { }

    public override void Start()
    {
        base.Start();

        m_CasualCheck.onChange += (a) =>
        {
            // Each handler sets the other box to the opposite value and derives the result from
            // the casual box in both cases.
            m_AdvancedCheck.Value = !m_CasualCheck.Value;

            if (m_CasualCheck.Value)
            {
                result = 0;
            }
            else
            {
                result = 1;
            }
        };

        m_AdvancedCheck.onChange += (t) =>
        {
            m_CasualCheck.Value = !m_AdvancedCheck.Value;

            if (m_CasualCheck.Value)
            {
                result = 0;
            }
            else
            {
                result = 1;
            }
        };

        m_CasualCheck.Value = true;

        m_OkButton.onMouseClick += (ok) =>
        {
            Close();
        };

        m_regular_details.AlignWords(440);
        m_expert_details.AlignWords(440);
    }
}
