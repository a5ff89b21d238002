/*
 * A stage's card on the selection screen. Initialize keeps its number, key cost and opened state,
 * and shows the cost only while it is locked. Activate and Deactivate set IsActive and choose a
 * slide animation by direction. Enter opens a locked stage once enough keys are found and saves
 * that. It then loads LevelSelection and gives its manager the stage number.
 */
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// A stage on the stage selection screen. A locked stage shows the keys it needs and opens once the
/// keys found in all stages reach them.
/// </summary>
public class StageUI : MonoBehaviour
{
    public bool IsActive { get; private set; }

    private int _stageNumber;
    private int _keysRequired;
    private bool _isOpened;
    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public void Initialize(int stageNumber, int keysRequired, bool isOpened)
    {
        _stageNumber = stageNumber;
        _keysRequired = keysRequired;
        _isOpened = isOpened;
        transform.Find("keys_required").GetComponent<TextMeshProUGUI>().text = isOpened ? "" : keysRequired.ToString();
    }

    public void Activate(bool directionToRight)
    {
        IsActive = true;
        // Moving right, the new card comes in from the right and the old one leaves to the left.
        _animator.SetTrigger(directionToRight ? "ActivateFromRight" : "ActivateFromLeft");
    }

    public void Deactivate(bool directionToRight)
    {
        IsActive = false;
        _animator.SetTrigger(directionToRight ? "DeactivateToLeft" : "DeactivateToRight");
    }

    public void Enter()
    {
        if (!_isOpened)
        {
            // Keys found in every stage count, not only this one; a cost of 5 with 3 keys in one
            // stage and 2 in another opens it.
            int keysFound = Enumerable.Range(0, GameData.Instance.Stages.Count)
                .Sum(stage => PlayerData.Instance.GetStageProgress(stage).KeysCount);
            if (keysFound < _keysRequired)
                return;

            PlayerData.Instance.OpenStage(_stageNumber);
            // Initializing again as opened clears the cost text and skips this check on the next
            // Enter.
            Initialize(_stageNumber, _keysRequired, true);
        }

        // The callback runs once LevelSelection is loaded, so its manager is found and set up
        // before its Start.
        AsyncSceneLoader.Instance.LoadSceneAsync("LevelSelection", _ =>
        {
            FindObjectOfType<LevelSelectionManager>().Initialize(_stageNumber);
        });
    }
}
