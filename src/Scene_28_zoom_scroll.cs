/// <summary>
/// Opening this zoom adds a story page to the journal. Taking the chest key sets 28_take_key and
/// advances the cemetery ship hidden-object state.
/// </summary>
public class Scene_28_zoom_scroll : ZoomScene {
  public override void Start() {
    base.Start();

    Profiles.current.journal.AddPage("story_page_13");

    ShowTipOnClick("tip_sign", "28_another_sign_zoom");

    AddFindToolTask("28_chest_key", "chest_key", task => {
                                                   GameState.SetIfNot("28_take_key", true);

                                                   HOState.ProgressTo("09_cemetery_ship_ho", HOState.State2Enabled);
                                                 });

    RecalcTasksFlag();
  }
}
