/*
 * Music player page: it collects the names of every AudioClip under Resources "music". The user
 * picks a track by clicking a track image or using prev/next, and it plays while the page is in
 * playing state. Progress is shown on an ExtraProgressBar, and dragging an arrow sets music
 * volume. m_index indexes m_tracks, m_imageTracks and the mark position together. The music volume
 * at Start is saved and restored when the page is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExtraMusicPage : ExtraPage
{
	[SerializeField]
	private Button m_btnPrev = null;

	[SerializeField]
	private Button m_btnNext = null;

	[SerializeField]
	private Button m_btnPlay = null;

	[SerializeField]
	private Button m_btnStop = null;

	[SerializeField]
	private Sprite m_volumeArrow = null;

	[SerializeField]
	private Sprite m_mark = null;

	[SerializeField]
	private List<Sprite> m_imageTracks = new List<Sprite>();

	[SerializeField]
	private ExtraProgressBar m_brogrssBar;

	private List<string> m_tracks = new List<string>();

	/// <summary>
	/// -1 marks "never saved", and RestoreSoundSetting then leaves the volume alone.
	/// </summary>
	private float m_musicVolume = -1;

	private AudioItem m_currentMusic;

	private Vector2 m_firstMarkPos;

	private int m_index;

	private float m_markStep;

	private bool m_isPlaying;

	private bool m_isEnabled;

	private void Start()
	{
		Object[] music = Resources.LoadAll("music");
		foreach (Object item in music)
		{
			AudioClip track = item as AudioClip;
			if (track != null)
			{
				m_tracks.Add(track.name);
			}
		}

		SaveSoundSetting();
		// One second after the page starts, music volume is set to half.
		AddTimer(1f, delegate { AudioSystem.MusicVolume = 0.5f; });

		m_brogrssBar.Value = 0f;

		foreach (Sprite s in m_imageTracks)
		{
			s.onMouseClick += (MouseResponder responder) =>
			{
				// The clicked image's position in the list selects the track and moves the mark.
				// PlayMusic only starts it if playing state is on.
				SetMark(m_imageTracks.IndexOf(responder as Sprite));
				PlayMusic(m_index);
			};
		}

		m_btnPrev.onMouseClick += delegate(MouseResponder a)
		{
			// Prev and next are ignored until Enable has been called.
			if (m_index > 0 && m_isEnabled)
			{
				SetMark(m_index - 1);
				PlayMusic(m_index);
			}
		};

		m_btnNext.onMouseClick += delegate(MouseResponder a)
		{
			if (m_index < m_imageTracks.Count - 1 && m_isEnabled)
			{
				SetMark(m_index + 1);
				PlayMusic(m_index);
			}
		};

		m_btnPlay.onMouseClick += delegate(MouseResponder a)
		{
			m_isPlaying = true;
			PlayMusic(m_index);
			SetPlayBtnState();
		};

		m_btnStop.onMouseClick += delegate(MouseResponder a)
		{
			m_isPlaying = false;
			AudioSystem.StopMusic();
			// After stopping, an idle sound plays. PlayMusic stops it again when a track starts.
			AudioSystem.PlayInternoise("CE/common/idle");
			m_brogrssBar.Value = 0f;
			m_currentMusic = null;
			SetPlayBtnState();
		};

		m_volumeArrow.onMouseDown = delegate(MouseResponder a)
		{
			m_volumeArrow.GetComponent<Animator>().paused = true;
			float angle = 0f;
			Vector2 handlePos = m_volumeArrow.transform.position;
			App.TrackMouse((Vector2 mp) =>
			           {
                // This is the unsigned angle (0 to 180) between up and the vector from cursor to
                // handle, made negative when the cursor is left of the handle. Only negative
                // angles change anything: the arrow turns by |angle| and volume becomes |angle| /
                // 180, for example 90 degrees gives 0.5.
                angle = Vector2.Angle(handlePos - mp, Vector2.up);
				if (mp.x < handlePos.x)
				{
					angle = -angle;
				}

				if (angle < 0)
				{
					m_volumeArrow.angle = -angle;
					AudioSystem.MusicVolume = Mathf.Abs(angle) / 180;
				}
			}, null);
		};

		m_brogrssBar.AddTimer(0.5f, delegate(Timer a)
			{
				// If playing was switched on before the track was found, the current item is
				// picked up here.
				if (m_currentMusic == null && m_isPlaying)
				{
					m_currentMusic = GetCurrentMusic();
				}

				if (m_currentMusic != null)
				{
					// Progress is measured against the length minus 2 seconds. For a 120 s track
					// at 117.8 s, Value is 117.8 / 118 ≈ 0.998, above 0.99, so the same track is
					// played again.
					m_brogrssBar.Value = m_currentMusic.time / (m_currentMusic.length - 2f);
					if (m_brogrssBar.Value > 0.99f)
					{
						AudioSystem.PlayMusic(m_tracks[m_index]);
					}
				}
			}, true);
	}

	private void SaveSoundSetting()
	{
		m_musicVolume = AudioSystem.MusicVolume;
	}

	private void RestoreSoundSetting()
	{
		if (m_musicVolume != -1f)
		{
			AudioSystem.MusicVolume = m_musicVolume;
		}
	}

	private AudioItem GetCurrentMusic()
	{
	    return App.instance.GetComponent<AudioSystem>().currentMusic;
	}

	private void SetPlayBtnState()
	{
		m_btnPlay.visible = !m_isPlaying;
		m_btnStop.visible = m_isPlaying;
	}

	private void SetMark(int index)
	{
		m_mark.transform.SetLocalY(m_firstMarkPos.y - index * m_markStep);
		m_index = index;
	}

	private void PlayMusic(int index)
	{
		if (m_isPlaying)
		{
			AudioSystem.StopInternoise();
			AudioSystem.PlayMusic(m_tracks[index]);
			m_currentMusic = GetCurrentMusic();
		}
	}

	public void Enable()
	{
		m_isEnabled = true;
		if (m_index == 0)
		{
			// At index 0, the mark's start position and the vertical step between the first two
			// track images are recorded. SetMark places index i at y = start - i * step. With
			// fewer than two images, the step stays 0.
			m_firstMarkPos = m_mark.pos;
			if (m_imageTracks.Count > 1)
			{
				m_markStep = m_imageTracks[0].pos.y - m_imageTracks[1].pos.y;
			}
		}
		else
		{
			// For a non-zero index, the mark is re-placed at the current track.
			SetMark(m_index);
		}
	}

	public void Disable()
	{
		m_isEnabled = false;
	}

	public override void Activate()
	{
		SetPlayBtnState();
	}

	private void OnDestroy()
	{
		RestoreSoundSetting();
	}

}
