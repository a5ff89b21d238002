using TMPro;
using UnityEngine;

/// <summary>
/// A level's button on the level selection screen. A level opens once the one before it is passed.
/// </summary>
public class LevelUI : MonoBehaviour
{
    public int LevelNumber { get; private set; }

    private int _stageNumber;
    private bool _isOpened;
    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public void Initialize(int stageNumber, int levelNumber, int keysNumber)
    {
        _stageNumber = stageNumber;
        LevelNumber = levelNumber;
        _isOpened = levelNumber == 0 || PlayerData.Instance.IsLevelPassed(stageNumber, levelNumber - 1);
        // Levels are shown 1-based.
        transform.Find("number").GetComponent<TextMeshProUGUI>().text = (levelNumber + 1).ToString();
        transform.Find("keys").GetComponent<TextMeshProUGUI>().text =
            PlayerData.Instance.GetLevelProgress(stageNumber, levelNumber).KeysCount + "/" + keysNumber;
        _animator.SetBool("locked", !_isOpened);
    }

    public void Hide()
    {
        _animator.SetTrigger("Hide");
    }

    public void Show()
    {
        _animator.SetTrigger("Show");
    }

    public void Enter()
    {
        if (!_isOpened)
            return;

        FindObjectOfType<LevelSelectionManager>().EnterLevel(LevelNumber);
        // Scene names are 1-based: stage 0, level 0 loads "level_1_1".
        AsyncSceneLoader.Instance.LoadSceneAsync("level_" + (_stageNumber + 1) + "_" + (LevelNumber + 1), _ =>
        {
            FindObjectOfType<GameManager>().Initialize(_stageNumber, LevelNumber);
        });
    }
}
