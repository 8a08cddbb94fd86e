// A battle scene component that BattleComponentInitializer starts in two passes: every PreInit, then every Init.
public interface IBattleComponent
{
    void PreInit();
    void Init();
}
