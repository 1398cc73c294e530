//========================================================
// Description: Simple message dialog box for player like Ok or something else.
//========================================================

using UnityEngine;


public class MessageDialog:Dialog
{
	//########################################################
	// EXPORT
	//########################################################
	public Button m_btnOk;
	
	/// <summary>
	/// DoShow stores its arguments statically because the dialog instance appears later through
	/// App.LoadScreen and reads them in Start. A second DoShow before then overwrites them.
	/// m_message is written from the static DoShow, so it is static too.
	/// </summary>
	private static System.Action <MessageDialog> m_onFinish;
	private static float m_fontSize;

	private void GetAlignWidth(ref float alignWidth)
	{
		alignWidth = 450;
	}
	
	//--------------------------------------------------------
	public static void DoShow(string screenID, string message, System.Action <MessageDialog> onFinishCallback, float fontSize = 9)
	{
		m_fontSize = fontSize;
		m_message = message;
		m_onFinish = onFinishCallback;
		App.LoadScreen(screenID);
		
	}
	//--------------------------------------------------------
	public static void DoShow(string screenID, string message)
	{
		// No callback, and the default font size of 9.
		DoShow(screenID, message, null);
	}
	//--------------------------------------------------------
	public override void Start()
	{
		base.Start();
		
		m_btnOk.onMouseClick += delegate(MouseResponder btnOk) 
		{
			if( m_onFinish != null )
			{
				// The callback receives this dialog before it closes.
				m_onFinish(this);
			}
				
			Close();
		};
		
		if( m_textMesh != null)
		{
			m_textMesh.text = m_message;
			m_textMesh.characterSize = m_fontSize;
			float alignWidth = 500;
			GetAlignWidth(ref alignWidth);
			// Wraps the text at the width GetAlignWidth sets, 450.
			m_textMesh.AlignWords(alignWidth);
		}
	}
	//--------------------------------------------------------
	protected override void Close()
	{
		base.Close();
		// A disabled Button does not forward clicks, so the callback and Close cannot run a second
		// time.
		m_btnOk.Disable();
	}
}
