/*
 * Runs a wiring puzzle: once the lamp item is applied, the player toggles wires between lamp bases
 * and throws a switch that lights each base whose wire count matches its maximum. Every hover,
 * click and switch handler is attached inside the lamp task callback. Wire clicks and the switch
 * share m_switcherOn and m_complete, so wiring is frozen while the switch is on or after a win.
 */
using UnityEngine;


public class Game11_LampPuzzle : MinigameScene {

	private Sprite[] m_lightOn;
	/// <summary>
	/// Sprites under the Threads object, each with an MG11_Wire naming its two bases; opacity 1
	/// means connected, 0.5 a hover preview or a wire just removed.
	/// </summary>
	private Sprite[] threads;
	private bool m_switcherOn = false;
	private Sprite m_swicher;
	private Sprite m_swicher_on;

	[SerializeField] private ActiveZone m_tipSwitcher;

	public override void Awake() {
		m_returnLocationID = "24_house_exit";
		base.Awake();


		ShowTipOnClick("zone_apply_lamp", "24_missing_lamp");

		Profiles.current.journal.AddPage("story_page_20");

		ShowTipOnClick(m_tipSwitcher, "24_mg_need_activate");
	}

	public override void Start() {
		base.Start();
		InventoryPanel.Show();
		MinigamePanel.Hide();

		threads = GameObject.Find("Threads").GetComponentsInChildren<Sprite>();
		// Lamp sprites are found by the names Lamp_on0 to Lamp_on17, and lamp i is lit for base i,
		// so the base order must match these names.
		m_lightOn = new Sprite[18];
		m_swicher = this.GetObject<Sprite>("swicher");
		m_swicher_on = this.GetObject<Sprite>("swicher_on");

		readyToPlay = false;

		// Also runs with task.complete set when the lamp was inserted earlier; only a first
		// insertion sets readyToPlay and plays the sound and tip.
		AddApplyToolTask("31_lamp", "zone_apply_lamp", (Task task) => {
			if (!task.complete) {
				readyToPlay = true;
				PlaySound("24/mg_insert_lamp");
				ShowTip("24_apply_lamp");
			}

			m_tipSwitcher.Hide();

			InventoryPanel.Hide();
			MinigamePanel.Show();
			this.GetObject<ActiveZone>("zone_apply_lamp").Hide();
			this.GetObject<Sprite>("sp_item_layer").Hide();

			var lampsOn = GameObject.Find("Lamps_on");
			for(int i = 0; i < m_lightOn.Length; i++) {
				m_lightOn[i] = MonoBehaviourEx.GetComponentInChild<Sprite>(lampsOn, "Lamp_on" + i);
			}

			MG11_Base[] bases = GameObject.Find("Lamps_on").GetComponentsInChildren<MG11_Base>();

			// соединения проводов
			for(int i = 0; i < threads.Length; i++) {
				threads[i].opacity = 0.0f;
				// Per-iteration copy; capturing i itself would leave every handler reading
				// threads[threads.Length].
				int j = i;

				threads[i].onMouseEnter += (MouseResponder a) => {
					if(threads[j].opacity != 1.0f && !m_switcherOn && !m_complete)
						threads[j].opacity = 0.5f;
				};
				threads[i].onMouseLeave += (MouseResponder a) => {
					if(threads[j].opacity != 1.0f && !m_switcherOn && !m_complete)
						threads[j].opacity = 0.0f;
				};

				threads[i].onMouseClick += (MouseResponder responder) => {
					if(m_switcherOn || m_complete)
						return;

					// Connecting shifts the wire one unit toward lower z and raises both base
					// counts, and disconnecting reverses both, so positions and counts return to
					// where they were.
					if((responder as Sprite).opacity == 1.0f) {
						responder.transform.position = responder.transform.position + new Vector3(0, 0, 1);
						(responder as Sprite).opacity = 0.5f;
						responder.gameObject.GetComponent<MG11_Wire>().firstBase.Number--;
						responder.gameObject.GetComponent<MG11_Wire>().secondBase.Number--;
					}
					else {
						PlaySound("24/mg_insert_wire");
						responder.transform.position = responder.transform.position - new Vector3(0, 0, 1);
						(responder as Sprite).opacity = 1.0f;
						responder.gameObject.GetComponent<MG11_Wire>().firstBase.Number++;
						responder.gameObject.GetComponent<MG11_Wire>().secondBase.Number++;
					}
				};
			}
			// Включение/Выключение
			AddAttractionStar(m_swicher);
			m_swicher.onMouseClick += (MouseResponder a) => {
				if(m_complete)
					return;

				PlaySound("24/mg_switcher");

				m_switcherOn = true;

				int countTrue = 0;
				m_swicher.visible = false;
				m_swicher_on.visible = true;

				// Exact match only: one wire too many leaves a base as dark as one too few.
				for(int i = 0; i < bases.Length; i++) {
					if(bases[i].Number == bases[i].MaxNumber) {
						m_lightOn[i].visible = true;
						countTrue++;
					}
				}
				// With 10 bases: 10 lit wins, 8 or 9 give the third tip, 7 or fewer a random
				// choice of the first two.
				if(countTrue == bases.Length) {
					Wins();
				}
				else if(countTrue >= bases.Length - 2) {
					ShowTip("24_mg_you_loser_3");
				}
				else {
					ShowTip(Randomizer.Bool() ? "24_mg_you_loser_1" : "24_mg_you_loser_2");
				}
			};

			AddAttractionStar(m_swicher_on);
			m_swicher_on.onMouseClick += (MouseResponder a) => {
				PlaySound("24/mg_switcher");

				m_switcherOn = false;
				m_swicher.visible = true;
				m_swicher_on.visible = false;

				for(var i = 0; i < m_lightOn.Length; i++) {
					m_lightOn[i].visible = false;
				}
			};
		}, false);
	}

	/// <summary>
	/// The m_complete guard stops a second win, and clearing the wire handlers ends all further
	/// toggling; OnComplete follows two seconds later.
	/// </summary>
	private void Wins() {
		if(m_complete)
			return;
		m_complete = true;
		Invoke("OnComplete", 2.0f);

		Profiles.current.journal.GoalsRemove("goals_page_24_0");
		threads = GameObject.Find("Threads").GetComponentsInChildren<Sprite>();
		for(int i = 0; i < threads.Length; i++) {
			threads[i].onMouseClick = null;
			threads[i].onMouseEnter = null;
			threads[i].onMouseLeave = null;
		}
		PlaySound("24/mg_win");
	}

	/// <summary>
	/// Linear search by sprite name; returns null when no thread has that name.
	/// </summary>
	private Sprite GetWireByNumber(int number) {
		for(int i = 0; i < threads.Length; i++) {
			if(threads[i].name == "thread" + number)
				return threads[i];
		}
		return null;
	}

	private void SkipAnimation() {
		for(int i = 0; i < threads.Length; i++) {
			threads[i].opacity = 0.0f;
			threads[i].gameObject.GetComponent<MG11_Wire>().firstBase.Number = 0;
			threads[i].gameObject.GetComponent<MG11_Wire>().secondBase.Number = 0;
		}
		// Thread numbers the skip connects after every wire and base count is reset to zero; each
		// gets one increment per end, as a click would.
		int[] wiresToActivate = { 20, 22, 24, 2, 44, 17, 46, 19, 1, 21, 41, 12, 40, 11, 39, 27, 25, 33, 36, 37, 16, 26 };
		for(int i = 0; i < wiresToActivate.Length; i++) {
			Sprite wire = GetWireByNumber(wiresToActivate[i]);
			wire.opacity = 1.0f;
			wire.gameObject.GetComponent<MG11_Wire>().firstBase.Number++;
			wire.gameObject.GetComponent<MG11_Wire>().secondBase.Number++;
		}
		// Fires the switch handler directly to light the lamps and, if every base matches, win;
		// the null argument is never read.
		m_swicher.onMouseClick(null);
	}

	public override void OnSkip() {
		if(m_complete)
			return;
		SkipAnimation();
		// The switch pressed by SkipAnimation has won already when the wires light every lamp.
		if(m_complete)
			return;
		m_complete = true;
		Profiles.current.journal.GoalsRemove("goals_page_24_0");
		PlaySound("24/mg_win");
	}
}
