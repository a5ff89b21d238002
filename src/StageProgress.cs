/// <summary>
/// A stage's opened flag and the keys found in its levels.
/// </summary>
public class StageProgress
{
    public bool IsStageOpened;
    public int KeysCount;
}
