using System.Numerics;

/// <summary>
/// The keys found in a level: bit i of KeysData is set when the key with Index i is found.
/// </summary>
public class LevelProgress
{
    public int KeysData;

    public int KeysCount
    {
        get { return BitOperations.PopCount((uint)KeysData); }
    }

    public bool IsKeyFound(int index)
    {
        return (KeysData & (1 << index)) != 0;
    }

    public void SetKeyFound(int index, bool isFound)
    {
        if (isFound)
            KeysData |= 1 << index;
        else
            KeysData &= ~(1 << index);
    }

    public LevelProgress Clone()
    {
        return new LevelProgress { KeysData = KeysData };
    }
}
