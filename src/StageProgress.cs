/// <summary>
/// Whether a stage is opened, and the keys found in all its levels.
/// </summary>
public class StageProgress
{
    public bool IsStageOpened;
    public int KeysCount;
}
