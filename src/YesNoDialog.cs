//========================================================
// Description: Yes or no dialog
//========================================================
public class YesNoDialog:RequestDialog<bool>
{
	//########################################################
	// EXPORT
	//########################################################
	public Button	m_btnOk;
	public Button	m_btnCancel;

	private void GetAlignWidth(ref float alignWidth)
	{
		alignWidth = 450;
	}
	
	public override void Start()
	{
		base.Start();
		
		m_btnOk.onMouseClick += delegate(MouseResponder ok)
		{ 
			// result is set before Close, so it already holds the answer while Close runs.
			result  = true;
			Close();
			
		};
		m_btnCancel.onMouseClick += delegate(MouseResponder cancel)
		{ 
			result = false;
			Close();
			
		};
		
		if(m_textMesh != null)
		{
			m_textMesh.text = m_message;
			float alignWidth = 500;
			GetAlignWidth(ref alignWidth);
			// Wraps at 450, the width GetAlignWidth sets.
			m_textMesh.AlignWords(alignWidth);
		}

	}
	
	
	
	
	protected override void Close()
	{
		base.Close();
		// Disabling both buttons stops any further click from changing result or closing again.
		m_btnOk.Disable();
		m_btnCancel.Disable();
	}

}
