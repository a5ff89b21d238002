/*
 * Runs the stage selection screen: it replaces placeholder stage views with one StageUI per stage
 * in GameData, opens stages that need no keys, and lets the player step between stages.
 * SelectStage checks bounds and the opened flag, slides the old stage out and the new one in,
 * updates the arrow buttons, and after a short delay updates the title and the key progress bar.
 * Menu music starts after a delay unless the menu state is already set.
 */
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class StageSelectionManager : MonoBehaviour
{
    public GameObject NextLevelButton;
    public GameObject PrevLevelButton;
    public TextMeshProUGUI StageNameText;
    public RectTransform ProgressValue;

    public int CurrentStageNumber { get; private set; }
	/// <summary>
	/// Indexes stages with the current number, which starts at 0.
	/// </summary>
	public StageUI CurrentStage { get { return stages[CurrentStageNumber]; } }

    private StageUI[] stages;
    private WhitePanel _whitePanel;

    private void Awake()
    {
        stages = GetComponentsInChildren<StageUI>();
        // Child StageUI objects found at load are destroyed and replaced by instances built from
        // GameData in _InstantiateStages.
        foreach (StageUI stageUI in stages)
            Destroy(stageUI.gameObject);
        _whitePanel = FindObjectOfType<WhitePanel>();
        _InstantiateStages();
    }

    private void Start()
    {
        SelectStage(CurrentStageNumber);
        _whitePanel.Disappear();
        Invoke("_StartMusicDelayed", 1f);
    }

    private void _StartMusicDelayed()
    {
        if (GameMusicManager.Instance.MusicState != 0)
        {
            GameMusicManager.Instance.SetMusic(0);
            GameMusicManager.Instance.PlayMusicFromBeginning();
        }
    }

    public bool NextStage()
    {
        return SelectStage(CurrentStageNumber + 1);
    }

    public bool PrevStage()
    {
        return SelectStage(CurrentStageNumber - 1);
    }

    public void UpdateStageButtons(int stageNumber)
    {
        // Next is enabled only when a later stage exists and either the number is negative or the
        // current stage is opened. With 5 stages, stage 4 gives 5 < 5, so Next is disabled.
        NextLevelButton.GetComponent<Button>().interactable = (stageNumber + 1 < stages.Length) &&
                                                              (stageNumber < 0 ||
                                                               (stageNumber >= 0 &&
                                                                PlayerData.Instance.GetStageProgress(stageNumber)
                                                                    .IsStageOpened));
        // Previous is disabled only on stage 0.
        PrevLevelButton.GetComponent<Button>().interactable = stageNumber != 0;
    }

    private void _InstantiateStages()
    {
        for (int i = 0; i < GameData.Instance.Stages.Count; i++)
        {
            var data = GameData.Instance.Stages[i];
            // Stages that require no keys are marked opened before the views read their opened
            // state.
            if (data.KeysRequired == 0)
            {
                PlayerData.Instance.OpenStage(i);
            }
        }

        stages = GameData.Instance.Stages
            .Select((data, index) =>
            {
                var asset = Resources.Load<StageUI>("Stages/stage_ui_" + (index + 1));
                var ui = Instantiate(asset, transform);
                ui.Initialize(index, data.KeysRequired, PlayerData.Instance.GetStageProgress(index).IsStageOpened);
                // Each new view is moved to sibling index 0, so the last stage created ends up
                // first in the hierarchy; the array still follows stage order.
                ui.transform.SetSiblingIndex(0);
                return ui;
            }).ToArray();
    }

    public bool SelectStage(int stageNumber)
    {
        // Buttons are updated before the checks, so they reflect the requested number even when
        // the selection is rejected.
        UpdateStageButtons(stageNumber);
        if (stageNumber >= stages.Length || stageNumber < 0)
            return false;

        // For stageNumber 2 or higher the stage before it must be opened; 0 and 1 skip this check.
        if (stageNumber - 1 > 0 && !PlayerData.Instance.GetStageProgress(stageNumber - 1).IsStageOpened)
            return false;

        // A higher number slides to the right; selecting the current stage again does not
        // deactivate it.
        var directionToRight = stageNumber > CurrentStageNumber;
        if (stages[CurrentStageNumber].IsActive && CurrentStageNumber != stageNumber)
        {
            stages[CurrentStageNumber].Deactivate(directionToRight);
        }

        CurrentStageNumber = stageNumber;
        // The title and progress bar update 0.55 s later, after the stage switch has started.
        Invoke("ChangeStageName", 0.55f);
        stages[CurrentStageNumber].Activate(directionToRight);
        return true;
    }

    public void ChangeStageName()
    {
        StageNameText.text = LocalizationManager.Instance.GetLocalizedValue("stage_title") + " " + (CurrentStageNumber + 1);
        // The bar's x scale is the stage's collected keys over the total keys across its levels: 6
        // of 12 gives 0.5.
        ProgressValue.localScale = new Vector3(((float) PlayerData.Instance.GetStageProgress(CurrentStageNumber).KeysCount /
                                                GameData.Instance.Stages[CurrentStageNumber].Levels
                                                    .Sum(x => x.KeysNumber)), 1, 1);
    }
}
