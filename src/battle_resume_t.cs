/// <summary>
/// The two data members use types from the jalraren.battle.v20150427 namespace, so swapping that
/// namespace changes this class's property types.
/// </summary>
public class battle_resume_t {
  public battle_resume_t() { }
  public jalraren.battle.v20150427.ResumedataTransition modifydata { get; set; }
  public jalraren.battle.v20150427.ResumedataStatic staticdata { get; set; }
  public int state { get; set; }
}
