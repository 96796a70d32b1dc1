/*
 * Drives the in-game prop bar and the step where the player picks a target for a prop. Start
 * builds one entry per loaded prop and wires the buttons, lattice clicks and the gift box's
 * OnGiftClick. A prop is chosen either by tapping an owned bar entry or by claiming a gift. Both
 * paths set ChooseUseProps, show the confirm panel and put a marker on a random default lattice,
 * which later lattice clicks move. Yes applies the prop to the chosen lattice and No cancels; both
 * close the panel and call back into GiftBox.
 */
using UnityEngine;

public class UI_PopPropUI : MonoBehaviour {

    UI_PopPropUIType type;

    public enum UI_PopPropUIType
    {
        ShowProps, HideProps,
        ShowSelect, HideSelect
    }


    public PuzzlePopProps puzzlePopProps;

    public TweenPosition propsObjectUI;
    public TweenPosition selectUI;
    public GameObject selectIcon;
    public GameObject selectIconEffect;


    public UIGrid propsUIGrid;
    public UIEventListener yesButton;
    public UIEventListener noButton;
    public UI_PopPropObjectUI propObjectUI;

    UI_PopPropObjectUI curSelectUI;

    Lattice curSelectLattice;

    Vector3 showPosition = Vector3.zero;
    Vector3 hidePosition = new Vector3(0, -330, 0);



    PuzzlePopProps.PropsData currentPropsData;



    void Start()
    {
        FindObjectOfType<GiftBox>().OnGiftClick += GiftAdsClick;

        yesButton.onClick += yesButton_OnClick;
        noButton.onClick += noButton_OnClick;
        GameManger.inter.onMouseClickLattice += OnLatticeClick;
        selectIcon.SetActive(false);
        puzzlePopProps.Load();


        for (int i = 0; i < puzzlePopProps.propCount; i++)
        {
            PuzzlePopProps.PropsData curProp = puzzlePopProps.GetProp(i);
            UI_PopPropObjectUI objUI = null;
            // The scene's template entry serves the first prop, and each later prop gets a clone
            // added under the grid.
            if (i == 0)

            {
                objUI = propObjectUI;

            }

            else

            {

                GameObject go = NGUITools.AddChild(propsUIGrid.gameObject, propObjectUI.gameObject);

                objUI = go.GetComponent<UI_PopPropObjectUI>();
            }
            objUI.SetData(curProp);

            objUI.GetComponent<UIEventListener>().onClick += OnPropUI_OnClick;
        }

        selectUI.gameObject.SetActive(false);
        propsUIGrid.Reposition();
    }

    void GiftAdsClick(int giftIndex)
    {
        GameManger.inter.SetGameStatus(GameStatus.ChooseUseProps);

        currentPropsData = puzzlePopProps.GetProp(giftIndex);
        selectUI.gameObject.SetActive(true);
        selectIcon.SetActive(true);
        // The marker is switched on first so that OnLatticeClick moves it onto the random lattice.
        OnLatticeClick(GameManger.inter.GetRandomDefulLattice());
    }
    

    void Update()
    {

    }

    void yesButton_OnClick(GameObject go)
    {
        GameManger.inter.UsePuzzleProps(currentPropsData,curSelectLattice);
        // Only a prop picked from the bar leaves curSelectUI set, so a prop granted by the gift
        // box is used without lowering the owned count.
        if (curSelectUI != null && currentPropsData == curSelectUI.getPropData)
        {
            currentPropsData.playerOwnCount--;
            puzzlePopProps.Save();
        }
        // Rolls a fresh gift, so the gift box can appear again if its limit allows.
        FindObjectOfType<GiftBox>().GoWork(true);
        HideSelectUI();
    }

    void noButton_OnClick(GameObject go)
    {
        HideSelectUI();
        // Shows the gift box again with the gift already revealed, so it can be claimed again.
        FindObjectOfType<GiftBox>().GoWork(false);
        GameManger.inter.SetGameStatus(GameStatus.Gaming);
        
    }

    void HideSelectUI()
    {
        selectUI.gameObject.SetActive(false);
        type = UI_PopPropUIType.HideSelect;
        selectIcon.SetActive(false);
        if (curSelectUI != null)
        {
            // Slides the prop bar back from (0,-330,0) to its shown place. This runs only when the
            // selection came from the bar, which is the path that slid the bar down.
            propsObjectUI.from = hidePosition;
            propsObjectUI.to = showPosition;
            propsObjectUI.ResetToPlay();
            curSelectUI = null;
        }
    }

    void OnPropUI_OnClick(GameObject go)
    {
        if (GameManger.inter.getGameStatus == GameStatus.Gaming)
        {
            UI_PopPropObjectUI clickedPropUI = go.GetComponent<UI_PopPropObjectUI>();
            // An entry with no stock does not start a selection, but ShowUI still runs for it.
            if (clickedPropUI.count > 0)
            {
                GameManger.inter.SetGameStatus(GameStatus.ChooseUseProps);
                curSelectUI = clickedPropUI;
                currentPropsData = clickedPropUI.getPropData;
                selectUI.gameObject.SetActive(true);
                selectIcon.SetActive(true);
                OnLatticeClick(GameManger.inter.GetRandomDefulLattice());

                propsObjectUI.from = showPosition;
                propsObjectUI.to = hidePosition;
                propsObjectUI.ResetToPlay();
                type = UI_PopPropUIType.HideProps;
            }
            clickedPropUI.ShowUI();
        }
 
    }

    void OnLatticeClick(Lattice thisLattice)
    {
        curSelectLattice = thisLattice;
        // Every click records the lattice, but the marker only follows it while a selection is
        // open.
        if (selectIcon.activeSelf)
        {
            selectIcon.transform.position = GameManger.inter.GetLatticeWorldPosition(thisLattice);
        }
    }
}
