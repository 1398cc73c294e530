/*
 * Extras page whose save button copies the currently shown concept image from the "concept" folder
 * under the data path into the user's Pictures folder, as a .jpg named after the texture. It then
 * shows a message with the destination path wrapped for the dialog. Any exception in this sequence
 * is logged instead of shown.
 */
using System;
using System.IO;
using UnityEngine;

public class ExtraConceptArtPage : ExtraPage
{
	[SerializeField]
	private Button m_btnSave = null;

	[SerializeField]
	private ExtraImageViewer m_viewer = null;

	private void Start()
	{
		m_btnSave.onMouseClick += delegate(MouseResponder a)
		{
			try
			{
				Texture2D texture = m_viewer.CurrentImage.texture as Texture2D;
				string path = Application.dataPath + "/concept/" + texture.name + ".jpg";
				string splitChar = Path.DirectorySeparatorChar.ToString();
				string toPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + splitChar + texture.name + ".jpg";
				// The true argument overwrites an existing file with the same name.
				File.Copy(path, toPath, true);
				toPath = CropPath(toPath, 35);
				MessageDialog.DoShow("message_dialog", Localization.GetString("SAVED_TO", "common") + "\n" + toPath, null, 8f);
			}
			catch (Exception e)
			{
				LOG.Log(e.ToString());
			}
		};
	}

	/// <summary>
	/// Inserts line breaks after path separators so each line stays under cropStep characters where
	/// possible; a segment with no separator before cropStep is broken after its first separator.
	/// </summary>
	private string CropPath(string path, int cropStep)
	{
		string splitChar = Path.DirectorySeparatorChar.ToString();
		if (path.Length > cropStep)
		{
			int id = path.IndexOf(splitChar);
			// A path with no separator is returned unbroken, whatever its length.
			if (id == -1)
			{
				return path;
			}
			// This advances id to the last separator before cropStep. With '\\' as separator and
			// cropStep 10, "ab\\cd\\efgh\\x.jpg" breaks after "ab\\cd\\", then after "efgh\\",
			// leaving "x.jpg".
			while (id < cropStep)
			{
				int newId = path.IndexOf(splitChar, id + 1);
				if (newId == -1)
				{
					break;
				}
				else if (newId < cropStep)
				{
					id = newId;
				}
				else
				{
					break;
				}
			}

			// The remainder is wrapped recursively until a piece fits within cropStep.
			path = path.Substring(0, id + 1) + "\n" + CropPath(path.Substring(id + 1), cropStep);
		}
		return path;
	}
}
