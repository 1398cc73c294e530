/*
 * Video variant of the image viewer: showing an entry also plays its video, and hiding one stops
 * it. After loading, every sprite is squashed to 90% height. The hook is added before base.Start,
 * so it is in place when Start loads images immediately.
 */
using UnityEngine;

public class ExtraMovieViewer : ExtraImageViewer
{
	protected override void Start()
	{
		m_onInitializeDone += () =>
		{
			foreach (Sprite s in m_images)
			{
				s.transform.localScale = new Vector3(1f, 0.9f, 1f);
			}
		};

		base.Start();
	}

	protected override void CustomSwitchSprites(Sprite forShow, Sprite forHide)
	{
		base.CustomSwitchSprites(forShow, forHide);

		forShow.PlayVideo(true);
		forHide.StopVideo();
	}

	protected override void ActivateImage(Sprite image)
	{
		base.ActivateImage(image);

		image.PlayVideo(true);
	}

	protected override void DeactivateImage(Sprite image)
	{
		base.DeactivateImage(image);

		image.StopVideo();
	}
}
