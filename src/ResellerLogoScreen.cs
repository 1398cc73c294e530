/*
 * On start, loads "publisher_logo.jpg" from the application data folder and uses it as the
 * background sprite's texture.
 */
using System.IO;
using UnityEngine;

public class ResellerLogoScreen : LogoScreen
{
    public ResellerLogoScreen()
    {
    }
    public override void Start()
    {
        base.Start();
        Sprite bGSprite = GetObject<Sprite>("background");
        // LoadImage replaces this 1024x768 texture's size with the image's own size.
        Texture2D texture = new Texture2D(1024, 768);
        string resellerPath = Path.Combine(Application.dataPath, "publisher_logo.jpg");
        // FileMode.Open requires the file to exist.
        FileStream fs = File.Open(resellerPath, FileMode.Open);
        BinaryReader br = new BinaryReader(fs);
        texture.LoadImage(br.ReadBytes((int)fs.Length));
        bGSprite.texture = texture;
        br.Close();
        fs.Close();
    }
}
