/*
 * Builds the scrollable level map and its header. On the first Update it lays out every in-game
 * group, stacking them vertically by groupDistance. Each group gets a background, its share of one
 * path and its level icons; the path is then resampled into the LineRenderer and the view is
 * centred on the last passed level. Start wires all buttons and, unless the player has switched
 * group, scans every level to remember the last passed one. Each frame refreshes the energy, gold
 * and diamond labels and scrolls the line texture. Group buttons change a static groupNumber and
 * reload the scene, so state meant to survive the reload lives in static fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_GameLevelSelectUI : MonoBehaviour {
    public UI_GameLevelIcon levelIcon;
    public GameObject gameLevelRoot;
    public GameLevelManger levelManger;

    public UIEventListener addEnergyButton;
    public UIEventListener addGoldButton;
    public UIEventListener addDiamondButton;
    public UIEventListener nextGroupButton;
    public UIEventListener backGroupButton;
    public UIEventListener inviteButton;
    public UIEventListener shareButton;
    public UIEventListener storeButton;
    public UIEventListener soundButton;
    public UIEventListener musicButton;

    public GameLevelMapData[] gameLevelMapData;
    public LineRenderer lineRenderer;

    public UILabel energyStatusLabel;
    public UILabel energyNumberLabel;
    public UILabel goldLabel;
    public UILabel diamondLabel;
    public UILabel groupNameLabel;

    public Transform sky;
    public Transform playerIcon;
    /// <summary>
    /// Icon of the last passed level met during layout; it is used to centre the view and place the
    /// player icon, and stays null if no level is passed.
    /// </summary>
    Transform curNoteOpenLevelIcon = null;
    Transform curOpenLevelIcon = null;
    bool isShow = false;
    /// <summary>
    /// levelID of the last passed level found by the scan in Start.
    /// </summary>
    int passLevelNumber = 0;
    /// <summary>
    /// Static, so the group chosen with the group buttons survives the scene reload they trigger.
    /// </summary>
    static int groupNumber = 0;
    /// <summary>
    /// Once the player has switched group, Start skips the scan, so groupNumber keeps the chosen
    /// group instead of being reset to the group of the last passed level.
    /// </summary>
    static bool isPlayerSwitch = false;

    // Use this for initialization
    void Start() {
        ADManger.Show();
        AudionManger.inter.Play("04 - Sun Will Shine - Loop", true);
        TimeManger.inter.Init();
        // Groups and levels are scanned in order and each passed level overwrites the result, so
        // the last one wins. For example, passes at group 0 level 3 and group 1 level 2 give
        // groupNumber 1. If nothing is passed, groupNumber keeps its earlier value.
        if (!isPlayerSwitch)
        {
            for (int i = 0; i < levelManger.groupCount; i++)
            {
                for (int j = 0; j < levelManger.GetGroup(i).levelCount; j++)
                {
                    if (levelManger.GetGroup(i).GetLevel(j).isPass)
                    {
                        groupNumber = i;
                        passLevelNumber = levelManger.GetGroup(i).GetLevel(j).levelID;
                    }
                }

            }
        }
      

        nextGroupButton.onClick += nextGroupButton_OnClick;
        backGroupButton.onClick += backGroupButton_OnClick;

        addEnergyButton.onClick += addEnergyButton_OnClick;
        addDiamondButton.onClick += addDiamondButton_OnClick;
        addGoldButton.onClick += addGoldButton_OnClick;

        inviteButton.onClick += inviteButton_OnClick;
        shareButton.onClick += shareButton_OnClick;

        storeButton.onClick += storeButton_OnClick;
        musicButton.onClick += musicButton_OnClick;
        soundButton.onClick += soundButton_OnClick;

        // Both are fetched before drag events can fire, since OnMomentumMove reads
        // uiPanel.clipOffset.
        uiPanel = gameLevelRoot.GetComponent<UIPanel>();
        scrollView = gameLevelRoot.GetComponent<UIScrollView>();
        scrollView.onDragStarted += OnDragStarted;
        scrollView.onDragFinished += OnDragFinished;
        scrollView.onMomentumMove += OnMomentumMove;
        ShowMusicButton();
        ShowSoundButton();
        // isInited is static, so the pop window is scheduled only on the first Start and not again
        // after group-switch reloads; Invoke finds ShowPop by name after 0.3 s.
        if (!isInited)
        {
            Invoke("ShowPop", 0.3f);
            isInited = true;
        }
    }

    void ShowPop() {
        ZyManager.ShowPopWindow();
    }

    // Update is called once per frame
    void Update() {
        // isShow is an instance field, so the map is built once per scene load.
        if (!isShow)
        {
            ShowCurGameLevels();
            isShow = true;
        }
        energyNumberLabel.text = PlayerDataManger.inter.energy.ToString();
        goldLabel.text = PlayerDataManger.inter.gold.ToString();
        diamondLabel.text = PlayerDataManger.inter.diamond.ToString();
        // At or above maxEnergy the label reads FULL. Otherwise it counts down the time left to
        // the next energy, which is energyTime minus the time since the last energy.
        if (PlayerDataManger.inter.energy >= PlayerDataManger.maxEnergy)
        {
            energyStatusLabel.text = "FULL";
        }
        else
        {
            energyStatusLabel.text = Jun_GameTool.TimeString(TimeManger.energyTime - TimeManger.inter.getLastEnergyTimeSpace);
        }


        //线条流动
        float speed = 0.1f;
        // The offset falls by 0.1 per second. When it drops below -1 it is raised by 1, for
        // example -1.02 becomes -0.02, keeping the value bounded while the line keeps scrolling.
        float x = lineRenderer.material.mainTextureOffset.x - speed * Time.deltaTime;
        if (x < -1f)
        {
            x++;
        }
        lineRenderer.material.mainTextureOffset = new Vector2(x, 1);

    }



    void OnDragStarted() {

    }

    void OnDragFinished()
    {
    }

    /// <summary>
    /// Culls icons while the view coasts: an icon farther than 2000 units from the panel's clip
    /// offset is deactivated, and any nearer one is reactivated. This runs only on momentum moves,
    /// not on plain drags.
    /// </summary>
    void OnMomentumMove()
    {
        for (int i = 0; i < levelIconList.Count; i++)
        {
            UI_GameLevelIcon icon = levelIconList[i];
            float distance = Vector3.Distance(icon.transform.localPosition, uiPanel.clipOffset);
            if (Mathf.Abs(distance) < 2000)
            {
                icon.gameObject.SetActive(true);
            }
            else {
                icon.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The path starts 0.7 units below the first point of map data 0, which requires
    /// gameLevelMapData to have an entry with at least one line point. ShowGroupLevels then appends
    /// each in-game group's shifted points in group order.
    /// </summary>
    void ShowCurGameLevels() {
        lineRenderPositions.Clear();

        lineRenderPositions.Add(gameLevelMapData[0].lineInfo.linePoints[0] + Vector3.down * 0.7f);
        for (int i = 0; i < levelManger.groupCount; i++)
        {
            GameLevelGroup curLevelGroup = levelManger.GetGroup(i);
            if (curLevelGroup.isInGame)
            {
                ShowGroupLevels(curLevelGroup, i);

            }
        }

        Vector3[] linePosAry = lineRenderPositions.ToArray();
        // The path is resampled every 0.06 units, for example a path 12 units long gives 200
        // vertices, from the path's start (percent 0) to its end (percent 1).
        float linePathLength = iTween.PathLength(linePosAry);
        // A path shorter than 0.06 gives 0 vertices and an empty line; a count of 1 is handled by
        // the ternary below, which places the single point at percent 0.
        int linePosLength = (int)(linePathLength / 0.06f);
        float pathPercent = 0;
        lineRenderer.SetVertexCount(linePosLength);
        for (int i = 0; i < linePosLength; i++)
        {
            // The last index maps exactly to 1; with 200 vertices, i = 199 gives 199/199.
            pathPercent = (linePosLength > 1) ? (i * 1f / (linePosLength - 1)) : 0;
            // The point from iTween is converted into the line renderer's local space before it is
            // stored.
            Vector3 curPos = lineRenderer.transform.InverseTransformPoint(iTween.PointOnPath(linePosAry, pathPercent));
            lineRenderer.SetPosition(i, curPos);
        }
        // The texture tiles twice per unit of path length, so a 12-unit path gets a tiling of 24
        // and the pattern keeps the same density on any path length.
        lineRenderer.material.mainTextureScale = new Vector2(linePathLength * 2, 1);

        // The view is centred once on that icon, then UICenterOnChild is disabled so later drags
        // are not pulled back to a child. The player marker is moved onto the same icon.
        if (curNoteOpenLevelIcon != null)
        {
            UICenterOnChild centerOnChild = gameLevelRoot.GetComponent<UICenterOnChild>();
            centerOnChild.CenterOn(curNoteOpenLevelIcon);
            centerOnChild.enabled = false;
            playerIcon.localPosition = curNoteOpenLevelIcon.localPosition;

        }

    }

    /// <summary>
    /// Every group reuses the path and background of gameLevelMapData[0], shifted up by
    /// groupDistance times groupIndex; with the default 2160, group 2 sits at y 4320. Group 0 uses
    /// the background already in the scene, while later groups get a clone drawn at depth
    /// groupIndex+1. The sky is moved 500 above the current group, so after the ordered calls it
    /// ends above the highest in-game group.
    /// </summary>
    private void ShowGroupLevels(GameLevelGroup levelGroup, int groupIndex)
    {
        if (groupIndex > 0)
        {
            GameObject newBackground = NGUITools.AddChild(mapRoot, gameLevelMapData[0].background);
            newBackground.transform.localPosition = new Vector3(0, groupDistance * groupIndex, 0);
            newBackground.transform.localScale = gameLevelMapData[0].background.transform.localScale;
            newBackground.GetComponent<UITexture>().depth = groupIndex+1;
        }
        sky.localPosition = new Vector3(0, groupDistance * groupIndex + 500, 0);


      
        float yOffset = groupIndex * groupDistance;
        UI_GameLevelLineInfo curLevelLineInfo = gameLevelMapData[0].lineInfo;
        // The group offset is taken from the line renderer's local space into world space, and its
        // world y is added to each path point.
        Vector3 lineBackgroundPos = lineRenderer.transform.TransformPoint(new Vector3(0, groupIndex * groupDistance, 0));
        for (int i = 0; i < curLevelLineInfo.linePoints.Count; i++)
        {
            Vector3 curPos = curLevelLineInfo.linePoints[i];
            lineRenderPositions.Add(new Vector3(curPos.x, curPos.y + lineBackgroundPos.y, curPos.z));
        }

        Vector3[] linePointAry = curLevelLineInfo.linePoints.ToArray();
        // Icons are spread evenly by path percent j/(levelCount-1): 5 levels sit at 0, 0.25, 0.5,
        // 0.75 and 1, and a single level sits at 0. The world position comes from the unshifted
        // path, then the local y is raised by the group offset.
        for (int j = 0; j < levelGroup.levelCount; j++)
        {
            GameLevel curLevel = levelGroup.GetLevel(j);
            GameObject newLevelIcon = NGUITools.AddChild(gameLevelRoot, levelIcon.gameObject);
            // levelIconList keeps creation order, which is the order OnMomentumMove walks and
            // HideLevelIcon indexes into.
            levelIconList.Add(newLevelIcon.GetComponent<UI_GameLevelIcon>());
            UI_GameLevelIcon curLevelIconUI = newLevelIcon.GetComponent<UI_GameLevelIcon>();
            curLevelIconUI.SetLevel(curLevel);
            curLevelIconUI.GetComponent<UIEventListener>().onClick += levelIcon_OnClick;
            float pathPercent = levelGroup.levelCount > 1 ? (j * 1f) / (levelGroup.levelCount - 1) : 0;
            newLevelIcon.transform.position = iTween.PointOnPath(linePointAry, pathPercent);
            Vector3 curPosition = newLevelIcon.transform.localPosition;
            newLevelIcon.transform.localPosition = new Vector3(curPosition.x, curPosition.y + yOffset, curPosition.z);


            // Groups and levels are laid out in order, so the last passed level overall ends up in
            // curNoteOpenLevelIcon.
            if (curLevel.isPass)
            {
                curNoteOpenLevelIcon = newLevelIcon.transform;
                curOpenLevelIcon = curNoteOpenLevelIcon;

            }
        }



        
    }

    /// <summary>
    /// Deactivates every icon from index to the end of the list; an index at or past Count does
    /// nothing.
    /// </summary>
    void HideLevelIcon(int index) {
        for (int i = index; i < levelIconList.Count; i++)
        {
            levelIconList[i].gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// In the editor any icon opens the target popup; in a build only icons of passed levels do.
    /// </summary>
    void levelIcon_OnClick(GameObject go)
    {
        UI_GameLevelIcon curLevelIcon = go.GetComponent<UI_GameLevelIcon>();
        if (Application.isEditor)
        {
            UI_GameLevelTargetUI.Show(curLevelIcon.getGameLevel);
        }
        else {
            if (curLevelIcon.getGameLevel.isPass) {
                UI_GameLevelTargetUI.Show(curLevelIcon.getGameLevel);
            }
        }


    }

    void nextGroupButton_OnClick(GameObject go)
    {
        // groupNumber is bounded by both the manager's group count and the map data length. For
        // example, 3 groups and 2 map entries stop it at 1.
        if (groupNumber < levelManger.groupCount - 1 && groupNumber < gameLevelMapData.Length - 1)
        {
            groupNumber++;
            // Switching group reloads this scene; the static groupNumber and isPlayerSwitch carry
            // the choice across the reload.
            UI_LoadingUI.LoadLevel(Application.loadedLevelName);
            isPlayerSwitch = true;
        }
       

    }

    void backGroupButton_OnClick(GameObject go)
    {
        // At group 0 the click does nothing.
        if (groupNumber > 0)
        {
            groupNumber--;
            UI_LoadingUI.LoadLevel(Application.loadedLevelName);
            isPlayerSwitch = true;
        }

    }

    void addEnergyButton_OnClick(GameObject go)
    {
        // When energy is full the click is ignored; otherwise the store opens on its energy page.
        if (!PlayerDataManger.inter.isFullEnergy)
        {
            UI_StoreUI.ShowPage(UI_StoreUI.StorePage.EnergyPage);
            UI_StoreUI.Show();
        }
    }

    void addGoldButton_OnClick(GameObject go)
    {
        UI_StoreUI.ShowPage(UI_StoreUI.StorePage.GoldPage);
        UI_StoreUI.Show();
    }

    void addDiamondButton_OnClick(GameObject go)
    {
        UI_StoreUI.ShowPage(UI_StoreUI.StorePage.DiamaondPage);
        UI_StoreUI.Show();
    }

    void inviteButton_OnClick(GameObject go)
    {
        UI_FriendsUI.Show();  
    }

    void shareButton_OnClick(GameObject go)
    {
        FacebookManger.inter.DefulShare();
    }

    void storeButton_OnClick(GameObject go)
    {
        UI_StoreUI.ShowPage(UI_StoreUI.StorePage.PropsPage);
        UI_StoreUI.Show();
    }

    /// <summary>
    /// Flips the static music flag, then redraws the button so its sprite matches the new state.
    /// </summary>
    void musicButton_OnClick(GameObject go) {
        AudionManger.musiceOff = !AudionManger.musiceOff;
        ShowMusicButton();
    }

    void soundButton_OnClick(GameObject go) {
        AudionManger.soundOff = !AudionManger.soundOff;
        ShowSoundButton();
    }


    /// <summary>
    /// The button needs a child named Background with a UISprite; it shows gray when music is off
    /// and yellow when on, while the sound button uses orange.
    /// </summary>
    void ShowMusicButton() {
        UISprite musicBg = musicButton.transform.FindChild("Background").GetComponent<UISprite>();
        if (AudionManger.musiceOff)
        {
            musicBg.spriteName = "btn_00_gray";
        }
        else {
            musicBg.spriteName = "btn_00_yellow";
        }
    }

    void ShowSoundButton() {
        UISprite soundBg = soundButton.transform.FindChild("Background").GetComponent<UISprite>();
        if (AudionManger.soundOff)
        {
            soundBg.spriteName = "btn_00_gray";
        }
        else {
            soundBg.spriteName = "btn_00_orange";
        }
    }

    /// <summary>
    /// Vertical spacing between stacked groups, in the map root's local units.
    /// </summary>
    public float groupDistance = 2160;

    /// <summary>
    /// Path points for the whole map, cleared and rebuilt by ShowCurGameLevels.
    /// </summary>
    List<Vector3> lineRenderPositions = new List<Vector3>();
    /// <summary>
    /// Map assets per group; layout reads only entry 0, while the array length bounds how far
    /// nextGroupButton can go.
    /// </summary>
    [System.Serializable]
    public class GameLevelMapData
    {
        public UI_GameLevelLineInfo lineInfo;
        public GameObject background;
        public int groundID;
    }


    UIScrollView scrollView;
    UIPanel uiPanel;
    static bool isInited = false;
    public GameObject mapRoot;

    /// <summary>
    /// Every created level icon, in layout order.
    /// </summary>
    List<UI_GameLevelIcon> levelIconList = new List<UI_GameLevelIcon>();
    List<UI_GameLevelIcon> showLevelIconList = new List<UI_GameLevelIcon>();
    UI_GameLevelIcon passGameLevelIcon = null;


}
