/*
 * Builds the war scene. It loads the selected field's map, unit and event data, which
 * auto-generation may rewrite. It then creates the land model, initializes or refreshes the saved
 * stage state, creates the tilemap, unit display and side panels, starts the phase state machine
 * and centers the map on a unit. Build is the entry point, and its order matters because later
 * steps read what earlier ones stored in Game.Holder. The Show and Hide helpers find panels by the
 * GameObject names that InitMiscUI gives them, so those names must stay in step.
 */
using UnityEngine;

namespace SceneWar
{
    /// <summary>
    /// マップを柄組して作成する
    /// </summary>
    public class StageMapBuild
    {
        private static readonly int s_canvasSortingOrder = 1; // 座標がおかしい時は値を変えてみる。

        /// <summary>
        /// This is the name of the canvas that the side panels are created under and later searched
        /// in; InitMiscUI looks up the same canvas by the literal "Canvas".
        /// </summary>
        private static readonly string s_uiCanvasName = "Canvas";
        /// <summary>
        /// 枠組を作成する
        /// </summary>
        /// <param name="isLoadUserData"></param>
        public static void Build(bool isLoadUserData)
        {
            Game.AppDataStageMap appDataStageMap = Game.AppDataStageMap.LoadSelField();
            Game.AppDataStageUnit appDataStageUnit = Game.AppDataStageUnit.LoadSelField();
            Game.AppDataStageEvent appDataStageEvent = Game.AppDataStageEvent.LoadSelField();

            // Auto-generation receives the map and unit data by ref, so every later step sees the
            // generated versions.
            if (Game.Holder.AppDataWorld.GetSelField().AutoGen)
            {
                Game.AppDataStageAutoGen appDataStageAutoGen = TalroTix.UtilJSON.LoadResource<Game.AppDataStageAutoGen>(Game.Holder.AppDataWorld.GetSelFieldAutoGenPath());
                Game.AppDataStageAutoGen.LoadAutoData(Game.Holder.UserData.Global.IsWar, appDataStageAutoGen, ref appDataStageMap, ref appDataStageUnit);
            }

            // The land must exist before SetStageBase publishes it.
            StageLand stageLand = StageMapBuild.InitStageLand(appDataStageMap);
            Game.Holder.SetStageBase(appDataStageEvent, stageLand);
            // When IsWar is false this is a fresh start: stage state, units and events are rebuilt
            // from app data, joining units and growth are initialized, and the result is saved.
            // When it is true a battle is being resumed, so the saved units are only refreshed
            // from the current app data.
            if (!Game.Holder.UserData.Global.IsWar)
            {
                InitStageAndStore(appDataStageMap, appDataStageUnit, appDataStageEvent);
                Game.Holder.UserData.Global.AutoPutJoinUnit();
                Game.Holder.UserData.Global.InitGrowthUnit();
                Game.Holder.UserData.Save();
            }
            else
            {
                UpdateUnit(appDataStageUnit, appDataStageMap);
            }
            InitBasicUI(appDataStageMap);
            InitMiscUI();
            // On a fresh start Proc keeps its default start state; a resumed battle goes straight
            // to unit selection.
            Proc proc = new GameObject("StageState").AddComponent<Proc>();
            if (Game.Holder.UserData.Global.IsWar)
            {
                proc.StartState = Game.UserDataStageState.PhaseSelMapUnit;
            }
            Game.Holder.SetStageProc(proc);
            // InitMapMove reads Game.Holder.UITilemap and StageState, so it must run after
            // InitBasicUI and the stage-data branch above.
            InitMapMove();
            // This is set only after everything is built, so the next Build call treats the stage
            // as already in progress.
            Game.Holder.UserData.Global.IsWar = true;
        }
        /// <summary>
        /// マップ情報を新規で保存する
        /// </summary>
        /// <param name="appDataStageMap"></param>
        /// <param name="appDataStageUnit"></param>
        /// <param name="appDataStageEvent"></param>
        public static void InitStageAndStore(Game.AppDataStageMap appDataStageMap, Game.AppDataStageUnit appDataStageUnit, Game.AppDataStageEvent appDataStageEvent)
        {
            // New objects replace any previous stage state, units and event progress.
            Game.Holder.UserData.StageState = new Game.UserDataStageState();
            Game.Holder.UserData.StageUnit = new Game.UserDataStageUnit();
            Game.Holder.UserData.StageUnit.InitFromStage(appDataStageMap, appDataStageUnit);
            Game.Holder.UserData.StageEvent = new Game.UserDataStageEvent(appDataStageEvent);
        }
        /// <summary>
        /// ユニット情報を更新する
        /// </summary>
        /// <param name="appDataStageUnit"></param>
        public static void UpdateUnit(Game.AppDataStageUnit appDataStageUnit, Game.AppDataStageMap appDataStageMap)
        {
            // Each saved unit takes the first app-data unit with the same MapId; saved units with
            // no match keep their stored data unchanged.
            foreach (Game.UserDataStageUnitItem stageUnit in Game.Holder.UserData.StageUnit.Data)
            {
                string mapId = stageUnit.GetMapId();
                foreach (Game.AppDataStageUnitItem appDataStageUnitItem in appDataStageUnit.Data)
                {
                    if (appDataStageUnitItem.MapId != mapId)
                    {
                        continue;
                    }
                    // 現在のデータを上書きする。ユニットの育成でいちおー更新している。
                    stageUnit.AppDataStageUnitItem = appDataStageUnitItem;
                    // Growth is recalculated for the unit id so that the stored Hp can be clamped
                    // to the current maximum. For example, a stored Hp of 50 against a
                    // recalculated 40 becomes 40, while a stored 30 stays 30.
                    Game.UserDataGrowthUnit gUnit = Game.Holder.ReCalcGrowth(appDataStageUnitItem.UnitId);
                    // 上書きしたらHPが現在のプレイヤーステータスよりMAXになる場合は
                    // HPをMAXとする
                    if (stageUnit.Hp > gUnit.Hp)
                    {
                        stageUnit.Hp = gUnit.Hp;
                    }

                    // Patrol path positions are rebuilt against the map data loaded in this Build.
                    Game.UserDataStageUnit.InitPatrolPathPos(stageUnit, appDataStageMap);
                    break;
                }
            }
        }

        /// <summary>
        /// 基本のUI枠部分を初期化する
        /// </summary>
        /// <param name="appDataStageMap"></param>
        public static void InitBasicUI(Game.AppDataStageMap appDataStageMap)
        {
            // The tilemap must exist before the unit manager sets up its units on it; both are
            // then published through Game.Holder.
            EllaVik.UITilemap uiTilemap = StageMapBuild.InitUITileMap(appDataStageMap);
            UIStageUnitManagement uiUnitMag = new UIStageUnitManagement();
            uiUnitMag.InitUnit(uiTilemap);
            Game.Holder.SetStageMisc(uiTilemap, uiUnitMag);
        }
        /// <summary>
        /// その他のUI枠を初期化する
        /// </summary>
        public static void InitMiscUI()
        {
            Canvas canvas = EllaVik.UtilUI.FindFromRoot<Canvas>("Canvas");
            canvas.sortingOrder = StageMapBuild.s_canvasSortingOrder;
            // マップ枠のマスクを追加する
            int screenW = EllaVik.UtilUI.ScreenW;
            int screenH = EllaVik.UtilUI.ScreenH;
            Game.Holder.UITilemap.AddRectMask(0, 0, screenW, screenH);
            // Each panel's GameObject name is the one that ShowUnitInfo, HideUnitInfo,
            // ShowButtonMenu and HideButtonMenu search for under this canvas.
            new GameObject("ImageBG").AddComponent<EllaVik.UIBG>().Init("CanvasBG","Image/UIParts/tile", 0, 0, screenW, screenH);
            new GameObject("UIStageUnitInfo").AddComponent<UIStageUnitInfo>().Init(StageMapBuild.s_uiCanvasName);
            new GameObject("UIImageButtonMenu").AddComponent<SceneCummon.UIImageButtonMenu>()
                .Init(StageMapBuild.s_uiCanvasName, SceneCummon.UIImageButtonMenu.PosRightBottom);
            new GameObject("UIStageMiniMap").AddComponent<UIStageMiniMap>().Init(StageMapBuild.s_uiCanvasName);
        }
        /// <summary>
        /// ユニット情報を更新して表示する
        /// </summary>
        /// <param name="index"></param>
        public static void ShowUnitInfo(int index)
        {
            Canvas canvas = EllaVik.UtilUI.FindFromRoot<Canvas>(StageMapBuild.s_uiCanvasName);
            // This relies on InitMiscUI having created a child named UIStageUnitInfo under the
            // canvas.
            Transform tr = canvas.transform.Find("UIStageUnitInfo");
            UIStageUnitInfo uiUnitInfo = tr.GetComponent<UIStageUnitInfo>();
            uiUnitInfo.Show(index);
        }
        /// <summary>
        /// ユニット情報を消す
        /// </summary>
        public static void HideUnitInfo()
        {
            Canvas canvas = EllaVik.UtilUI.FindFromRoot<Canvas>(StageMapBuild.s_uiCanvasName);
            Transform tr = canvas.transform.Find("UIStageUnitInfo");
            UIStageUnitInfo uiUnitInfo = tr.GetComponent<UIStageUnitInfo>();
            uiUnitInfo.Hide();
        }
        public static void ShowButtonMenu()
        {
            Canvas canvas = EllaVik.UtilUI.FindFromRoot<Canvas>(StageMapBuild.s_uiCanvasName);
            // This relies on the child name given to the button menu in InitMiscUI.
            Transform tr = canvas.transform.Find("UIImageButtonMenu");
            SceneCummon.UIImageButtonMenu uiImageButtonMenu = tr.GetComponent<SceneCummon.UIImageButtonMenu>();
            uiImageButtonMenu.Show();
        }
        public static void HideButtonMenu()
        {
            Canvas canvas = EllaVik.UtilUI.FindFromRoot<Canvas>(StageMapBuild.s_uiCanvasName);
            Transform tr = canvas.transform.Find("UIImageButtonMenu");
            SceneCummon.UIImageButtonMenu uiImageButtonMenu = tr.GetComponent<SceneCummon.UIImageButtonMenu>();
            uiImageButtonMenu.Hide();
        }
        public static EllaVik.UITilemap InitUITileMap(Game.AppDataStageMap appDataStageMap)
        {
            EllaVik.UITilemap uiTilemap = new GameObject("Tilemap").AddComponent<EllaVik.UITilemap>();
            StageTileLayout.InitUITilemap(uiTilemap, "TilemapCanvas", appDataStageMap);
            // UIStageTileMark sits on the tilemap's own GameObject, which is where
            // ProcUserMapUnit.CleanPhase fetches it to reset tile colors.
            uiTilemap.gameObject.AddComponent<UIStageTileMark>();
            return uiTilemap;
        }
        /// <summary>
        /// ステージのマップ情報を初期化する
        /// </summary>
        /// <param name="appDataStageMap"></param>
        /// <returns></returns>
        public static StageLand InitStageLand(Game.AppDataStageMap appDataStageMap)
        {
            StageLand stageLand = new StageLand();
            stageLand.InitLand(appDataStageMap);
            stageLand.OutMapLands();

            return stageLand;
        }

        public static void InitMapMove()
        {
            Game.UserDataStageState stageState = Game.Holder.UserData.StageState;
            // Starting at 0 means that if every unit of the current player has already acted, the
            // map centers on unit 0 instead.
            int initMapMoveUnitIndex = 0;
            for (int i = 0; i < Game.Holder.GetUserUnitLen(); i++)
            {
                // The map centers on the first unit in index order that belongs to
                // StageState.Player and can still act.
                if (Game.Holder.GetUnitPlayer(i) == stageState.Player &&
                    !Game.Holder.GetUnitIsActionEnd(i))
                {
                    initMapMoveUnitIndex = i;
                    break;

                }
            }
            int moveMapToCenterX = Game.Holder.GetUnitMapX(initMapMoveUnitIndex);
            int moveMapToCenterY = Game.Holder.GetUnitMapY(initMapMoveUnitIndex);
            Game.Holder.UITilemap.MoveMapToCenterPer(moveMapToCenterX, moveMapToCenterY);
        }
    }

}
