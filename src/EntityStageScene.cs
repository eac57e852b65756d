/*
 * Builds and runs one playable room from two text files. OnStart picks the tile and background
 * textures from the world or the map's SubParameter. GenerateMap then reads a grid file into a
 * solid/empty array, turns each solid cell into a tile chosen by its neighbour mask, and reads an
 * object file whose numeric kind codes become actors. Initialize copies the saved player and stage
 * data from the parent StageManagerScene, re-enters every actor into the room and may scatter
 * clouds; it runs again after each death through the scene changer. Each frame OnUpdated toggles
 * camera mode, steps the physics World, opens the pause scene and spawns clouds, while
 * ChangeDrawValues shifts every drawn actor by the camera and a random shake and culls those off
 * screen.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using umw;

namespace FENNOVEL
{
    class EntityStageScene : Scene2D
    {
        /// <summary>
        /// Tile sheet shared by every MapChip. OnStart must assign it before GenerateMap runs,
        /// because LayoutMapChip passes it to each chip it creates.
        /// </summary>
        Texture MapTexture;

        /// <summary>
        /// Size and file paths of this room. Width and Height size the grid arrays and bound every
        /// loop over tiles.
        /// </summary>
        protected MapData mapData;

        public StageManagerScene ParentStageManager;
        /// <summary>
        /// Physics world created in GenerateMap, stepped once per frame in OnUpdated and released
        /// in OnVanish.
        /// </summary>
        protected World world;

        public Player player;

        /// <summary>
        /// Frame counter reset to 0 by Initialize and incremented at the end of every OnUpdated. It
        /// gates the pause key and times the bottom row of clouds.
        /// </summary>
        public int Time = 0;

        /// <summary>
        /// Working copies taken from the stage manager's saved data in Initialize. Other actors
        /// read and replace them through the Get and Set methods below.
        /// </summary>
        protected Common.PlayerData PlayerData;
        protected Common.StageParams StageParams;

        /// <summary>
        /// True while the camera key holds the view away from the player. OnUpdated recomputes it
        /// every frame.
        /// </summary>
        public bool IsCameraMode = false;

        /// <summary>
        /// Actor that the camera follows in camera mode. It is non-null only while camera mode is
        /// on, so at most one exists at a time.
        /// </summary>
        CameraTargetActor CameraTarget = null;

        /// <summary>
        /// When false, camera mode is forced off on the next OnUpdated even if the key is held.
        /// </summary>
        public bool CanUseCameraMode = true;

        /// <summary>
        /// When IsShake is set, ChangeDrawValues offsets every drawn position by a random amount of
        /// up to half of ShakeStrength in each direction.
        /// </summary>
        public bool IsShake = false;
        public Vector2D ShakeStrength = new Vector2D(0.0f, 0.0f);

        /// <summary>
        /// Cleared at the end of each OnUpdated, so a flag set during a frame is only visible for
        /// the rest of that frame.
        /// </summary>
        public bool IsPlayerWarpOnThisFrame = false;

        protected Camera camera;

        /// <summary>
        /// Identifier passed in by the stage manager. Object kind 100 writes it into
        /// CurrentSceneIndex, and GetSceneID returns it.
        /// </summary>
        int SceneID;

        public ShakeControler Shake;

        /// <summary>
        /// Bit values of a tile's neighbour mask. They match the literals that AutoMapSetter ORs
        /// together and the case labels of LayoutMapChip.
        /// </summary>
        enum MapDir
        {
            N = 0x01,
            UP = 0x02,
            DOWN = 0x04,
            LEFT = 0x08,
            RIGHT = 0x10
        };


        /// <summary>
        /// Starts neither updated nor shown; Start sets IsUpdated later. The virtual screen covers
        /// exactly the game resolution.
        /// </summary>
        public EntityStageScene(StageManagerScene ParentStageManager, MapData mapData,int ID)
            : base(true)
        {
            this.SceneID = ID;
            this.ParentStageManager = ParentStageManager;
            this.mapData = mapData;
            IsUpdated = false;
            IsShown = false;
            VirtualScreen = new RectF(0, 0, Common.GameResolution.X, Common.GameResolution.Y);
            this.Priority = (int)Common.ScenePriority.EntityStage;
        }

        /// <summary>
        /// Turns a 0/non-0 grid into neighbour masks. Each solid cell gets 1, plus 0x08 for a solid
        /// left neighbour, 0x10 for right, 0x02 for up and 0x04 for down. Cells outside the grid
        /// count as empty. Empty cells stay 0. Example: a solid cell with solid cells above and to
        /// its right gives 1|0x02|0x10 = 19.
        /// </summary>
        private int[,] AutoMapSetter(int[,] Base)
        {
            int Base1DMapID = 0;
            // Sized from mapData rather than from Base, so Base must be at least Width by Height.
            int[,] Return = new int[this.mapData.Width, this.mapData.Height];

            for (int x = 0; x < mapData.Width; x++)
            {
                for (int y = 0; y < mapData.Height; y++)
                {
                    if (Base[x, y] != 0)
                    {
                        Base1DMapID = 1;
                        // Each bounds test comes before the array access, so edge cells never read
                        // outside the grid.
                        if (x - 1 >= 0 && Base[x - 1, y] != 0)
                        {
                            Base1DMapID |= 0x08;
                        }
                        if (x + 1 < mapData.Width && Base[x + 1, y] != 0)
                        {
                            Base1DMapID |= 0x10;
                        }

                        if (y - 1 >= 0 && Base[x, y - 1] != 0)
                        {
                            Base1DMapID |= 0x02;
                        }
                        if (y + 1 < mapData.Height && Base[x, y + 1] != 0)
                        {
                            Base1DMapID |= 0x04;
                        }
                    }
                    Return[x, y] = Base1DMapID;
                    // Resetting the mask here lets an empty cell write 0 on the next iteration
                    // instead of the previous cell's value.
                    Base1DMapID = 0;
                }
            }
            return Return;
        }

        /// <summary>
        /// Places one 64x64 MapChip at pixel position (Xpos, Ypos), with its source region taken
        /// from Common.CutTexture using an index pair picked by the mask. The sixteen odd masks
        /// from 1 to 31 are all covered, so every solid cell gets exactly one chip, and mask 0
        /// falls through and adds nothing.
        /// </summary>
        private void LayoutMapChip(int MapID, int Xpos, int Ypos)
        {
            MapChip mc;
            switch (MapID)
            {
                case 1: // =N
                    mc = new MapChip(new Vector2D(Xpos, Ypos), new Vector2D(64, 64), MapTexture);
                    mc.Src = Common.CutTexture(1, 5, 64, 64);
                    AddActor(mc);
                    break;
                case 3: //UP
                    mc = new MapChip(new Vector2D(Xpos, Ypos), new Vector2D(64, 64), MapTexture);
                    mc.Src = Common.CutTexture(1, 3, 64, 64);
                    AddActor(mc);
                    break;
                case 9: //LEFT
                    mc = new MapChip(new Vector2D(Xpos, Ypos), new Vector2D(64, 64), MapTexture);
                    mc.Src = Common.CutTexture(5, 1, 64, 64);
                    AddActor(mc);
                    break;
                case 17://RIGHT
                    mc = new MapChip(new Vector2D(Xpos, Ypos), new Vector2D(64, 64), MapTexture);
                    mc.Src = Common.CutTexture(3, 1, 64, 64);
                    AddActor(mc);
                    break;
                case 5: //DOWN
                    mc = new MapChip(new Vector2D(Xpos, Ypos), new Vector2D(64, 64), MapTexture);
                    mc.Src = Common.CutTexture(1, 1, 64, 64);
                    AddActor(mc);
                    break;
                case 25: //LEFTRIGHT
                    mc = new MapChip(new Vector2D(Xpos, Ypos), new Vector2D(64, 64), MapTexture);
                    mc.Src = Common.CutTexture(4, 1, 64, 64);
                    AddActor(mc);
                    break;
                case 19: //UPRIGHT
                    mc = new MapChip(new Vector2D(Xpos, Ypos), new Vector2D(64, 64), MapTexture);
                    mc.Src = Common.CutTexture(3, 5, 64, 64);
                    AddActor(mc);
                    break;
                case 21: //DOWNRIGHT
                    mc = new MapChip(new Vector2D(Xpos, Ypos), new Vector2D(64, 64), MapTexture);
                    mc.Src = Common.CutTexture(3, 3, 64, 64);
                    AddActor(mc);
                    break;
                case 11: //UPLEFT
                    mc = new MapChip(new Vector2D(Xpos, Ypos), new Vector2D(64, 64), MapTexture);
                    mc.Src = Common.CutTexture(5, 5, 64, 64);
                    AddActor(mc);
                    break;
                case 7://UPDOWN
                    mc = new MapChip(new Vector2D(Xpos, Ypos), new Vector2D(64, 64), MapTexture);
                    mc.Src = Common.CutTexture(1, 2, 64, 64);
                    AddActor(mc);
                    break;
                case 13://DOWNLEFT
                    mc = new MapChip(new Vector2D(Xpos, Ypos), new Vector2D(64, 64), MapTexture);
                    mc.Src = Common.CutTexture(5, 3, 64, 64);
                    AddActor(mc);
                    break;
                case 27: //UPLEFTRIGHT
                    mc = new MapChip(new Vector2D(Xpos, Ypos), new Vector2D(64, 64), MapTexture);
                    mc.Src = Common.CutTexture(4, 5, 64, 64);
                    AddActor(mc);
                    break;
                case 23://UPDOWNRIGHT
                    mc = new MapChip(new Vector2D(Xpos, Ypos), new Vector2D(64, 64), MapTexture);
                    mc.Src = Common.CutTexture(3, 4, 64, 64);
                    AddActor(mc);
                    break;
                // Mask 15 alternates between two source rows in a checkerboard by tile parity.
                // Example: the tile at (2,3) gives (2+3)%2 = 1, so its second index is 5; the tile
                // at (2,2) gives 4.
                case 15://UPDOWNLEFT
                    mc = new MapChip(new Vector2D(Xpos, Ypos), new Vector2D(64, 64),MapTexture);
                    mc.Src = Common.CutTexture(5, 4 + (Xpos / 64 + Ypos / 64 ) % 2, 64, 64);
                    AddActor(mc);
                    break;
                case 29://DOWNLEFTRIGHT
                    mc = new MapChip(new Vector2D(Xpos, Ypos), new Vector2D(64, 64), MapTexture);
                    mc.Src = Common.CutTexture(4, 3, 64, 64);
                    AddActor(mc);
                    break;
                case 31: //FULL
                    mc = new MapChip(new Vector2D(Xpos, Ypos), new Vector2D(64, 64), MapTexture);
                    mc.Src = Common.CutTexture(4, 4, 64, 64);
                    AddActor(mc);
                    break;

            }
        }

        /// <summary>
        /// Creates the actor for one object-file entry. XCode and YCode are tile coordinates,
        /// scaled by 64 into Pos. Sub1 to Sub4 are per-kind parameters: when they form an offset
        /// they are also multiplied by 64, otherwise they are cast to int. Unknown kinds are
        /// ignored.
        /// </summary>
        private void LayoutObjects(int MapID, int XCode, int YCode, float Sub1, float Sub2, float Sub3, float Sub4, string Comment)
        {
            Vector2D Pos = new Vector2D(XCode * 64, YCode * 64);

            switch (MapID)
            {
                case 1:
                    Block bl = new Block(Pos);
                    AddActor(bl);
                    break;
                case 2:
                    ArrowBlock up = new ArrowBlock(Pos, Common.ArrowBOXDirection.UP);
                    AddActor(up);
                    break;
                case 3:
                    ArrowBlock right = new ArrowBlock(Pos, Common.ArrowBOXDirection.RIGHT);
                    AddActor(right);
                    break;

                case 4:
                    ArrowBlock down = new ArrowBlock(Pos, Common.ArrowBOXDirection.DOWN);
                    AddActor(down);
                    break;
                case 5:
                    ArrowBlock left = new ArrowBlock(Pos, Common.ArrowBOXDirection.LEFT);
                    AddActor(left);
                    break;
                case 6:
                    WeightBOX wb = new WeightBOX(Pos, false);
                    AddActor(wb);
                    break;
                case 7:
                    WeightBOX wb2 = new WeightBOX(Pos, true);
                    AddActor(wb2);
                    break;
                // Codes 90 to 94 each create one named actor at Pos with no extra parameters.
                case 90:
                    Marisa1st m = new Marisa1st(Pos);
                    AddActor(m);
                    break;
                case 91:
                    Stage2_aya a = new Stage2_aya(Pos);
                    AddActor(a);
                    break;
                case 92:
                    Tenko t = new Tenko(Pos);
                    AddActor(t);
                    break;
                case 93:
                    Flan f = new Flan(Pos);
                    AddActor(f);
                    break;
                case 94:
                    Stage5_Marisa s5 = new Stage5_Marisa(Pos);
                    AddActor(s5);
                    break;
                case 95:
                    // Unlike kinds 102 and 104, this vector is passed on as given rather than
                    // added to Pos.
                    FlanSensor flanSensor = new FlanSensor(Pos, new Vector2D(Sub1 * 64, Sub2 * 64));
                    AddActor(flanSensor);
                    break;
                // Adds no actor. It stores this tile as the player start position and marks this
                // scene as the stage manager's current scene.
                case 100:
                    ParentStageManager.PlayerPosition = Pos;
                    ParentStageManager.CurrentSceneIndex = SceneID;
                    break;
                case 101:
                    KedamaGenerator kedama = new KedamaGenerator(Pos, false);
                    AddActor(kedama);
                    break;
                case 111:
                    KedamaGenerator wkedama = new KedamaGenerator(Pos, true);
                    AddActor(wkedama);
                    break;
                case 104:
                    // The second point is Pos plus an offset in tiles. Example: Sub1 = 3 and Sub2
                    // = -1 give Pos + (192, -64).
                    Vector2D dist = new Vector2D(Sub1 * 64, Sub2 * 64);
                    KedamaFlyingGenerator fkedama = new KedamaFlyingGenerator(Pos, Pos + dist);
                    AddActor(fkedama);
                    break;
                case 102:
                    Vector2D fdist = new Vector2D(Sub1 * 64, Sub2 * 64);
                    // Sub3 is truncated to int, and the parent's current world is passed along
                    // with the two points.
                    FairyGenerator fairy = new FairyGenerator(Pos, Pos + fdist,(int)Sub3, ParentStageManager.ThisWorld);
                    AddActor(fairy);
                    break;
                case 103:
                    ShanghaiDollGenerator sd1 = new ShanghaiDollGenerator(Pos, (int)Sub1, false);
                    AddActor(sd1);
                    break;
                case 113:
                    ShanghaiDollGenerator sd2 = new ShanghaiDollGenerator(Pos, (int)Sub1, true);
                    AddActor(sd2);
                    break;
                case 105:
                    InabaGenerator inaba = new InabaGenerator(Pos, (int)Sub1, (int)Sub2);
                    AddActor(inaba);
                    break;
                case 106:
                    EnemyMystia m106 = new EnemyMystia(Pos);
                    AddActor(m106);
                    break;
                case 200:
                    AirBlower ab = new AirBlower(Pos);
                    AddActor(ab);
                    break;
                case 201:
                    // Travel end is Pos plus (Sub1, Sub2) tiles. The speed 2.0f, the 60 and the
                    // texture path are fixed for this kind and shared with kind 212.
                    MovingFloor fl = new MovingFloor(Pos, Pos + new Vector2D(64.0f * Sub1, 64.0f * Sub2),
                        2.0f, 60, GraphicsManager.CreateTexture("gfx/gimmick/MovingFloor1.dds"));
                    AddActor(fl);
                    break;
                case 211:
                    MetalMesh mm = new MetalMesh(Pos, Pos + new Vector2D(64.0f * Sub1, 64.0f * Sub2),
                        2.0f, 60);
                    AddActor(mm);
                    break;
                case 202:
                    VanishFloor_mini vm = new VanishFloor_mini(Pos);
                    AddActor(vm);
                    break;
                case 203:
                    VanishFloor_Big vb = new VanishFloor_Big(Pos);
                    AddActor(vb);
                    break;
                case 209:
                    Toge toge = new Toge(Pos);
                    AddActor(toge);
                    break;
                case 210:
                    JumpDai jd = new JumpDai(Pos);
                    AddActor(jd);
                    break;
                case 350:
                    TogleBlock tb = new TogleBlock(Pos, (int)Sub1, false);
                    AddActor(tb);
                    break;
                case 351:
                    TogleBlock tb2 = new TogleBlock(Pos, (int)Sub1, true);
                    AddActor(tb2);
                    break;
                case 352:
                    // Any non-zero Sub2 turns the flag on; Sub1 is passed as an int.
                    bool Sub = false;
                    if (Sub2 != 0) Sub = true;
                    Shutter s = new Shutter(Pos, (int)Sub1, Sub);
                    AddActor(s);
                    break;
                case 353:
                    // For kinds 353 and 354 the offset comes from Sub2 and Sub3 and the int
                    // parameter from Sub1. The two kinds differ only in the final flag.
                    EngineFloor ef = new EngineFloor(Pos, Pos + new Vector2D(64.0f * Sub2, 64.0f * Sub3),
                        2.0f, 60, (int)Sub1, true);
                    AddActor(ef);
                    break;
                case 354:
                    EngineFloor et = new EngineFloor(Pos, Pos + new Vector2D(64.0f * Sub2, 64.0f * Sub3),
                        2.0f, 60, (int)Sub1, false);
                    AddActor(et);
                    break;
                case 212:
                    JumpDaiOnMovingFloor jdmf = new JumpDaiOnMovingFloor(Pos, Pos + new Vector2D(64.0f * Sub1, 64.0f * Sub2),
                        2.0f, 60, GraphicsManager.CreateTexture("gfx/gimmick/MovingFloor1.dds"));
                    AddActor(jdmf);
                    break;
                case 213:
                    YajirushiSign ys1 = new YajirushiSign(Pos, YajirushiSign.Dir.Up);
                    AddActor(ys1);
                    break;
                case 214:
                    YajirushiSign ys2 = new YajirushiSign(Pos, YajirushiSign.Dir.Right);
                    AddActor(ys2);
                    break;
                case 215:
                    YajirushiSign ys3 = new YajirushiSign(Pos, YajirushiSign.Dir.Down);
                    AddActor(ys3);
                    break;
                case 216:
                    YajirushiSign ys4 = new YajirushiSign(Pos, YajirushiSign.Dir.Left);
                    AddActor(ys4);
                    break;
                case 205:
                    Gumi g;
                    // Both Sub1 and Sub2 at 0 selects the single-position constructor, and Sub3
                    // and Sub4 are then ignored. With an offset, non-zero Sub3 and Sub4 replace
                    // the defaults 2.0f and 60; if either is 0, both defaults are used.
                    if (Sub1 == 0 && Sub2 == 0)
                    {
                        g = new Gumi(Pos);
                    }else if(Sub3 != 0 && Sub4 != 0)
                    {
                        g = new Gumi(Pos, Pos + new Vector2D(64.0f*Sub1,64.0f*Sub2),Sub3,(int)Sub4);
                    }
                    else
                    {
                        g = new Gumi(Pos, Pos + new Vector2D(64.0f * Sub1, 64.0f * Sub2), 2.0f, 60);
                    }
                    AddActor(g);
                    break;
                case 206:
                    Ladder l = new Ladder(Pos);
                    AddActor(l);
                    break;
                case 208:
                    // Comment holds only the eighth space-separated token of the line, so it can
                    // never contain a space.
                    Sign s1 = new Sign(Pos, Comment);
                    AddActor(s1);
                    break;
                case 300:
                    TogleSwitch ts = new TogleSwitch(Pos, (int)Sub1);
                    AddActor(ts);
                    break;
                case 301:
                    OneTimeSwitchSwitch ots = new OneTimeSwitchSwitch(Pos, (int)Sub1);
                    AddActor(ots);
                    break;
                case 302:
                    TimerSwitch timer = new TimerSwitch(Pos, (int)Sub1, (int)Sub2);
                    AddActor(timer);
                    break;
                case 303:
                    PushSwitch push = new PushSwitch(Pos, (int)Sub1);
                    AddActor(push);
                    break;
                case 305:
                    WeightSwitch wSwitch = new WeightSwitch(Pos, (int)Sub1, (int)Sub2);
                    AddActor(wSwitch);
                    break;
                case 306:
                    // At least one of Sub2, Sub3 and Sub4 must be non-zero. Otherwise a message
                    // box is shown and the method returns without adding an actor.
                    bool orbS = false, orbM = false, orbL = false;
                    if (Sub2 != 0) orbS = true;
                    if (Sub3 != 0) orbM = true;
                    if (Sub4 != 0) orbL = true;
                    if (!orbS && !orbL && !orbM) {
                        MessageBox.Show("MagicOrbの設定が不正です");
                        return;
                    }
                    MagicOrb mo = new MagicOrb(Pos, (int)Sub1,orbS,orbM,orbL);
                    AddActor(mo);
                    break;
                case 355:
                    Conver cv = new Conver(Pos, (int)Sub1, true, false, false);
                    AddActor(cv);
                    break;
                case 304:
                    WindmillSwitch wms = new WindmillSwitch(Pos, (int)Sub1);
                    AddActor(wms);
                    break;
                case 410:
                    ColorKeyDoor rd = new ColorKeyDoor(Pos, GimmickParams.KeysColor.R);
                    AddActor(rd);
                    break;
                case 411:
                    ColorKeyDoor gd = new ColorKeyDoor(Pos, GimmickParams.KeysColor.G);
                    AddActor(gd);
                    break;
                case 412:
                    ColorKeyDoor bd = new ColorKeyDoor(Pos, GimmickParams.KeysColor.B);
                    AddActor(bd);
                    break;
                case 413:
                    ColorKeyDoor yd = new ColorKeyDoor(Pos, GimmickParams.KeysColor.Y);
                    AddActor(yd);
                    break;
                case 204:
                    GoalDoor gd2 = new GoalDoor(Pos);
                    AddActor(gd2);
                    break;
                case 414:
                    IWA iwa = new IWA(Pos);
                    AddActor(iwa);
                    break;
                case 356:
                    // Built from Sub values alone; Pos is not used for this kind.
                    BlackOutChangeBySwitch sbc = new BlackOutChangeBySwitch(Sub2,Sub3,(int)Sub1);
                    AddActor(sbc);
                    break;
                case 400:
                    Item_ColorKey ir = new Item_ColorKey(Pos, GimmickParams.KeysColor.R);
                    AddActor(ir);
                    // Each colour key item also tells the stage UI scene that a key of that colour
                    // exists in the room. For kinds 402 and 403 this happens before AddActor
                    // rather than after.
                    ParentStageManager.GetStageUIScene().ColorKeyExist(GimmickParams.KeysColor.R);
                    break;
                case 401:
                    Item_ColorKey ig = new Item_ColorKey(Pos, GimmickParams.KeysColor.G);
                    AddActor(ig);
                    ParentStageManager.GetStageUIScene().ColorKeyExist(GimmickParams.KeysColor.G);
                    break;
                case 402:
                    Item_ColorKey ib = new Item_ColorKey(Pos, GimmickParams.KeysColor.B);
                    ParentStageManager.GetStageUIScene().ColorKeyExist(GimmickParams.KeysColor.B);
                    AddActor(ib);
                    break;
                case 403:
                    Item_ColorKey iy = new Item_ColorKey(Pos, GimmickParams.KeysColor.Y);
                    ParentStageManager.GetStageUIScene().ColorKeyExist(GimmickParams.KeysColor.Y);
                    AddActor(iy);
                    break;
                case 500:
                    GoalKeyItem gi = new GoalKeyItem(Pos, this);
                    AddActor(gi);
                    break;
                case 502:
                    // Kinds 501, 502 and 415 add nothing when the stage manager is in time attack
                    // mode.
                    if (ParentStageManager.TimeAttackMode) break;
                    Neji_Mini n1 = new Neji_Mini(Pos, this,false);
                    AddActor(n1);
                    break;
                case 501:
                    if (ParentStageManager.TimeAttackMode) break;
                    Neji_Big n2 = new Neji_Big(Pos, this);
                    AddActor(n2);
                    break;
                case 415:
                    if (!ParentStageManager.TimeAttackMode)
                    {
                        Hart h = new Hart(Pos, this,false);
                        AddActor(h);
                    }
                    break;
                case 801:
                    Flan_Goal fg = new Flan_Goal(Pos);
                    AddActor(fg);
                    break;
                case 600:
                    // Codes 600 to 611 run through red, green and blue in blocks of four, each in
                    // the order up, right, down, left.
                    MagicStreamGenerator msRedUp = new MagicStreamGenerator(Pos, MagicStreamGenerator.MS_Direct.UP, MagicStreamGenerator.MagicColor.RED);
                    AddActor(msRedUp);
                    break;
                case 601:
                    MagicStreamGenerator msRedRight = new MagicStreamGenerator(Pos, MagicStreamGenerator.MS_Direct.RIGHT, MagicStreamGenerator.MagicColor.RED);
                    AddActor(msRedRight);
                    break;
                case 602:
                    MagicStreamGenerator msRedDown = new MagicStreamGenerator(Pos, MagicStreamGenerator.MS_Direct.DOWN, MagicStreamGenerator.MagicColor.RED);
                    AddActor(msRedDown);
                    break;
                case 603:
                    MagicStreamGenerator msRedLeft = new MagicStreamGenerator(Pos, MagicStreamGenerator.MS_Direct.LEFT, MagicStreamGenerator.MagicColor.RED);
                    AddActor(msRedLeft);
                    break;
                case 604:
                    MagicStreamGenerator msGreenUp = new MagicStreamGenerator(Pos, MagicStreamGenerator.MS_Direct.UP, MagicStreamGenerator.MagicColor.GREEN);
                    AddActor(msGreenUp);
                    break;
                case 605:
                    MagicStreamGenerator msGreenRight = new MagicStreamGenerator(Pos, MagicStreamGenerator.MS_Direct.RIGHT, MagicStreamGenerator.MagicColor.GREEN);
                    AddActor(msGreenRight);
                    break;
                case 606:
                    MagicStreamGenerator msGreenDown = new MagicStreamGenerator(Pos, MagicStreamGenerator.MS_Direct.DOWN, MagicStreamGenerator.MagicColor.GREEN);
                    AddActor(msGreenDown);
                    break;
                case 607:
                    MagicStreamGenerator msGreenLeft = new MagicStreamGenerator(Pos, MagicStreamGenerator.MS_Direct.LEFT, MagicStreamGenerator.MagicColor.GREEN);
                    AddActor(msGreenLeft);
                    break;
                case 608:
                    MagicStreamGenerator msBlueUp = new MagicStreamGenerator(Pos, MagicStreamGenerator.MS_Direct.UP, MagicStreamGenerator.MagicColor.BLUE);
                    AddActor(msBlueUp);
                    break;
                case 609:
                    MagicStreamGenerator msBlueRight = new MagicStreamGenerator(Pos, MagicStreamGenerator.MS_Direct.RIGHT, MagicStreamGenerator.MagicColor.BLUE);
                    AddActor(msBlueRight);
                    break;
                case 610:
                    MagicStreamGenerator msBlueDown = new MagicStreamGenerator(Pos, MagicStreamGenerator.MS_Direct.DOWN, MagicStreamGenerator.MagicColor.BLUE);
                    AddActor(msBlueDown);
                    break;
                case 611:
                    MagicStreamGenerator msBlueLeft = new MagicStreamGenerator(Pos, MagicStreamGenerator.MS_Direct.LEFT, MagicStreamGenerator.MagicColor.BLUE);
                    AddActor(msBlueLeft);
                    break;
                case 620:
                    // 620 and 621 differ only in the flag, and 623 to 626 follow the same up,
                    // right, down, left order as the streams above.
                    MirrorBOX_TypeA mirrorA1 = new MirrorBOX_TypeA(Pos, true);
                    AddActor(mirrorA1);
                    break;
                case 621:
                    MirrorBOX_TypeA mirrorA2 = new MirrorBOX_TypeA(Pos, false);
                    AddActor(mirrorA2);
                    break;
                case 622:
                    GrassBox grass = new GrassBox(Pos);
                    AddActor(grass);
                    break;
                case 623:
                    MirrorBOX_TypeB mirrorUp = new MirrorBOX_TypeB(Pos, MirrorBOX_TypeB.MS_Direct.UP);
                    AddActor(mirrorUp);
                    break;
                case 624:
                    MirrorBOX_TypeB mirrorRight = new MirrorBOX_TypeB(Pos, MirrorBOX_TypeB.MS_Direct.RIGHT);
                    AddActor(mirrorRight);
                    break;
                case 625:
                    MirrorBOX_TypeB mirrorDown = new MirrorBOX_TypeB(Pos, MirrorBOX_TypeB.MS_Direct.DOWN);
                    AddActor(mirrorDown);
                    break;
                case 626:
                    MirrorBOX_TypeB mirrorLeft = new MirrorBOX_TypeB(Pos, MirrorBOX_TypeB.MS_Direct.LEFT);
                    AddActor(mirrorLeft);
                    break;
                case 627:
                    MagicFilter filterRed = new MagicFilter(Pos, MagicFilter.MagicColor.RED);
                    AddActor(filterRed);
                    break;
                case 628:
                    MagicFilter filterGreen = new MagicFilter(Pos, MagicFilter.MagicColor.GREEN);
                    AddActor(filterGreen);
                    break;
                case 629:
                    MagicFilter filterBlue = new MagicFilter(Pos, MagicFilter.MagicColor.BLUE);
                    AddActor(filterBlue);
                    break;
                case 900:
                    // Sub1 and Sub4 are passed as ints and (Sub2, Sub3) as a tile offset. Kind 901
                    // differs only by passing a ladder texture path instead of null.
                    MoveArea ma = new MoveArea(Pos, (int)Sub1, new Vector2D(Sub2 * 64, Sub3 * 64), (int)Sub4, null);
                    AddActor(ma);
                    break;
                case 901:
                    MoveArea maLadder = new MoveArea(Pos, (int)Sub1, new Vector2D(Sub2 * 64, Sub3 * 64), (int)Sub4, "gfx/gimmick/Ladder.dds");
                    AddActor(maLadder);
                    break;
                case 902:
                    WarpDoor wd = new WarpDoor(Pos, (int)Sub1, new Vector2D(Sub2 * 64, Sub3 * 64));
                    AddActor(wd);
                    break;
                case 800:
                    // Takes only Sub1; Pos is not used.
                    BlackOut bo = new BlackOut(Sub1);
                    AddActor(bo);
                    break;
            }

        }

        /// <summary>
        /// Builds the room. It creates the physics world, reads the tile grid and lays out tiles,
        /// then reads the object file and lays out objects. MapTexture must already be set, which
        /// OnStart does just before calling this.
        /// </summary>
        public virtual void GenerateMap()
        {
            int[,] MapData = new int[mapData.Width, mapData.Height];

            // The last two vectors are the map's pixel size padded by 100 on every side. Example:
            // a 40 x 20 tile map gives (-100,-100) to (2660, 1380).
            this.world = new World(6400.0f, 6, new Vector2D(-100.0f, -100.0f), new Vector2D(mapData.Width * 64 + 100, mapData.Height * 64 + 100));
            world.SetGravity(new Vector2D(0, 0.3f));
            // Each line is one row of space-separated integers. There can be at most Width values
            // per line and at most Height lines, since they index the array directly, and
            // int.Parse throws on any non-integer token.
            StreamReader sr = new StreamReader(FileManager.OpenRead(mapData.MapDataFilePath));
            int x = 0, y = 0;
            string line;
            using (sr)
            while ((line = sr.ReadLine()) != null)
            {
                string[] b = line.Split(' ');
                x = 0;
                foreach (string s in b)
                {
                    int i = int.Parse(s);
                    // Only the value 1 counts as solid; every other number becomes empty.
                    if (i == 1)
                    {
                        MapData[x, y] = 1;
                    }else{
                        MapData[x, y] = 0;
                    }
                    x++;
                }
                y++;
            }
            // Tiles are placed only after the whole grid is read, because each mask needs all four
            // neighbours.
            int[,] RealMapData = AutoMapSetter(MapData);

            for (int a = 0; a < mapData.Width; a++)
            {
                for (int b = 0; b < mapData.Height; b++)
                {
                    LayoutMapChip(RealMapData[a, b], a * 64, b * 64);
                }
            }

            //ファイルの記述によって
            StreamReader obj = new StreamReader(FileManager.OpenRead(mapData.ObjectDataFilePath), Encoding.Default);
            // Each object line is: tile X, tile Y, kind, four float parameters, and an optional
            // comment word. Fewer than seven tokens, or tokens that do not parse, throw and stop
            // the load.
            using (obj)
            while ((line = obj.ReadLine()) != null)
            {
                //#機能を付けて、書く行を認識
                if (line.Length > 0 && line[0] != '#')
                {
                    string[] Obj = line.Split(' ');
                    if (Obj.Length > 0)
                    {
                        int XPos = int.Parse(Obj[0]);
                        int YPos = int.Parse(Obj[1]);
                        int ObjKind = int.Parse(Obj[2]);
                        float Sub1 = float.Parse(Obj[3]);
                        float Sub2 = float.Parse(Obj[4]);
                        float Sub3 = float.Parse(Obj[5]);
                        float Sub4 = float.Parse(Obj[6]);
                        string Comment = "";
                        if (Obj.Length > 7) Comment = Obj[7];

                        LayoutObjects(ObjKind, XPos, YPos, Sub1, Sub2, Sub3, Sub4, Comment);
                    }
                }
            }
        }
             
        /// <summary>
        /// Selects textures before GenerateMap, then adds the player, the camera that follows it,
        /// the background layers that need that camera, and the shake controller, in that order.
        /// </summary>
        public override void OnStart()
        {
            Vector2D ZNear = new Vector2D(1.0f, 1.0f);
            Vector2D Resolution = Common.GameResolution;
            EffectManager.Set2DProjection(ref Resolution, ref ZNear, 1.0f, 200.0f);

            // SubParameter must parse as an integer. 0 means use the textures of the parent's
            // current world; 1 to 5 force that stage's set; any other value falls back to the
            // stage 1 set.
            int Back = int.Parse(mapData.SubParameter);
            Texture BackGroundBackg = null;
            Texture BackGroundFrontg = null;

            if (Back == 0)
            {
                switch (ParentStageManager.ThisWorld)
                {
                    case Common.WorldList.World1:
                        MapTexture = GraphicsManager.CreateTexture("gfx/mapchip/Stage1.dds");

                        //BackGround
                        BackGroundBackg = GraphicsManager.CreateTexture("gfx/background/1/back.dds");
                        BackGroundFrontg = GraphicsManager.CreateTexture("gfx/background/1/front.dds");

                        break;
                    case Common.WorldList.World2:
                        MapTexture = GraphicsManager.CreateTexture("gfx/mapchip/Stage2.dds");

                        //BackGround
                        BackGroundBackg = GraphicsManager.CreateTexture("gfx/background/2/back.dds");
                        BackGroundFrontg = GraphicsManager.CreateTexture("gfx/background/2/front.dds");

                        break;
                    case Common.WorldList.World3:
                        MapTexture = GraphicsManager.CreateTexture("gfx/mapchip/Stage3.dds");

                        //BackGround
                        BackGroundBackg = GraphicsManager.CreateTexture("gfx/background/3/back.dds");
                        BackGroundFrontg = GraphicsManager.CreateTexture("gfx/background/3/front.dds");

                        break;
                    case Common.WorldList.World4:
                        MapTexture = GraphicsManager.CreateTexture("gfx/mapchip/Stage4.dds");

                        //BackGround
                        BackGroundBackg = GraphicsManager.CreateTexture("gfx/background/4/back.dds");

                        break;
                    case Common.WorldList.World5:
                        MapTexture = GraphicsManager.CreateTexture("gfx/mapchip/Stage5.dds");

                        //BackGround
                        BackGroundBackg = GraphicsManager.CreateTexture("gfx/background/5/back.dds");
                        BackGroundFrontg = GraphicsManager.CreateTexture("gfx/background/5/front.dds");
                        break;
                    default:
                        MapTexture = GraphicsManager.CreateTexture("gfx/mapchip/Stage1.dds");

                        //BackGround
                        BackGroundBackg = GraphicsManager.CreateTexture("gfx/background/1/back.dds");
                        BackGroundFrontg = GraphicsManager.CreateTexture("gfx/background/1/front.dds");
                        break;
                }
            }
            else
            {
                switch (Back)
                {
                    case 1:
                        MapTexture = GraphicsManager.CreateTexture("gfx/mapchip/Stage1.dds");

                        //BackGround
                        BackGroundBackg = GraphicsManager.CreateTexture("gfx/background/1/back.dds");
                        BackGroundFrontg = GraphicsManager.CreateTexture("gfx/background/1/front.dds");

                        break;
                    case 2:
                        MapTexture = GraphicsManager.CreateTexture("gfx/mapchip/Stage2.dds");

                        //BackGround
                        BackGroundBackg = GraphicsManager.CreateTexture("gfx/background/2/back.dds");
                        BackGroundFrontg = GraphicsManager.CreateTexture("gfx/background/2/front.dds");

                        break;
                    case 3:
                        MapTexture = GraphicsManager.CreateTexture("gfx/mapchip/Stage3.dds");

                        //BackGround
                        BackGroundBackg = GraphicsManager.CreateTexture("gfx/background/3/back.dds");
                        BackGroundFrontg = GraphicsManager.CreateTexture("gfx/background/3/front.dds");

                        break;
                    case 4:
                        MapTexture = GraphicsManager.CreateTexture("gfx/mapchip/Stage4.dds");

                        //BackGround
                        BackGroundBackg = GraphicsManager.CreateTexture("gfx/background/4/back.dds");

                        break;
                    case 5:
                        MapTexture = GraphicsManager.CreateTexture("gfx/mapchip/Stage5.dds");

                        //BackGround
                        BackGroundBackg = GraphicsManager.CreateTexture("gfx/background/5/back.dds");
                        BackGroundFrontg = GraphicsManager.CreateTexture("gfx/background/5/front.dds");
                        break;
                    default:
                        MapTexture = GraphicsManager.CreateTexture("gfx/mapchip/Stage1.dds");

                        //BackGround
                        BackGroundBackg = GraphicsManager.CreateTexture("gfx/background/1/back.dds");
                        BackGroundFrontg = GraphicsManager.CreateTexture("gfx/background/1/front.dds");
                        break;
                }

            }

            GenerateMap();

            // The player is added after GenerateMap, so an object of kind 100 has already stored
            // the start position that GetInitPlayerPosition returns.
            player = new Player();
            AddActor(player);

            this.camera = new Camera(player);
            AddActor(camera);

            Background_Back back = new Background_Back(camera, BackGroundBackg, mapData);
            AddActor(back);
            // The front layer is optional; world 4 and SubParameter 4 leave it out.
            if (BackGroundFrontg != null)
            {
                Background_Front front = new Background_Front(camera, BackGroundFrontg, mapData);
                AddActor(front);
            }

            Shake = new ShakeControler();
            AddActor(Shake);
        }

        /// <summary>
        /// Resets the room for a fresh attempt. It is also passed as the callback to the scene
        /// changer in PlayerDead, so it runs again on each retry.
        /// </summary>
        public void Initialize()
        {
            // Stores what Clone returns, not the saved objects themselves, so this attempt works
            // on its own instances.
            this.PlayerData = (Common.PlayerData)ParentStageManager.GetSavedPlayerData().Clone();

            this.StageParams = (Common.StageParams)ParentStageManager.GetSavedStageparams().Clone();

            // Every BaseActor2D re-enters the room, and body actors drop their collision lists, so
            // contacts from before the reset are not carried over.
            foreach (Actor2D a in this.AllActors)
            {
                BaseActor2D b = a as BaseActor2D;
                if (b != null)
                {
                    b.EnterRoom();

                    BodyActor2D ba = b as BodyActor2D;
                    if (ba != null)
                    {
                        ba.DeleteCollisionObjectList();
                    }
                }
            }

            IsCameraMode = false;

            // The UI item counter is reset to the collected count in the copied StageParams, and
            // the UI scene is set to update again after PlayerDead stopped it.
            this.ParentStageManager.GetStageUIScene().UCI.MyCount = this.StageParams.CollectItems;
            this.ParentStageManager.GetStageUIScene().IsUpdated = true;
            Time = 0;

            //雲を生成
            if (ParentStageManager.ThisWorld == Common.WorldList.World3 || int.Parse(mapData.SubParameter) == 3)
            {
                //画面全体にランダムで生成
                int n = Common.random.Next(4, 7);
                Vector2D MapSizeCount = GetMapSizeCount() * 64;
                for (int i = 0; i < n; i++)
                {
                    Vector2D Pos = new Vector2D((float)Common.random.NextDouble() * MapSizeCount.X, (float)Common.random.NextDouble() * MapSizeCount.Y);
                    bool HoshigusaFlag = false;
                    if (Common.random.Next(100) % 2 == 0)
                        HoshigusaFlag = true;
                    Cloud c = new Cloud(Pos, new Vector2D(-0.5f, 0), HoshigusaFlag);
                    AddActor(c);
                }

                // Adds a fixed row of flagged clouds every 320 pixels at 80 pixels above the map's
                // bottom edge. Example: a 50-tile-wide map is 3200 pixels, giving clouds at x = 0,
                // 320, ..., 2880, ten in all.
                for (int i = 0; i < MapSizeCount.X; i += 320)
                {
                    Cloud c = new Cloud(new Vector2D(i,MapSizeCount.Y - 64.0f - 16.0f), new Vector2D(-0.5f, 0), true);
                    AddActor(c);
                }

            }

        }

        /// <summary>
        /// Calls ExitRoom on every BaseActor2D; Initialize calls EnterRoom on the same set.
        /// </summary>
        public void PauseScene()
        {
            foreach (Actor2D a in this.AllActors)
            {
                BaseActor2D b = a as BaseActor2D;
                if (b != null)
                {
                    b.ExitRoom();
                }
            }
        }

        /// <summary>
        /// Sends the camera position to the effect manager with Y negated, so its 2D camera looks
        /// from z = 100 toward z = 0 at that point.
        /// </summary>
        public override void OnUpdating()
        {
            base.OnUpdating();

            Vector2D Eye;
            Eye = new Vector2D();
            Eye.X = this.camera.Position.X;
            Eye.Y = -this.camera.Position.Y;
            EffectManager.Set2DCamera(Eye.X, Eye.Y, 100.0f, Eye.X, Eye.Y, 0.0f);
        }

        public override void OnUpdated()
        {
            // Pressing the camera key turns camera mode on only if the player is not invincible
            // and camera mode is allowed. Release, invincibility or the disallow flag turn it off.
            // In any other state, such as the key held down, the previous mode is kept.
            if (IO.GetCameraState() == KeyState.PRESSED && !player.IsPlayerInvincible() && CanUseCameraMode)
            {
                IsCameraMode = true;
            }
            if (IO.GetCameraState() == KeyState.Released || player.IsPlayerInvincible() || !CanUseCameraMode)
            {
                IsCameraMode = false;
            }


            if (IsCameraMode)
            {
                // The target actor is created once on entering camera mode. Leaving camera mode
                // vanishes it and clears the field, so the next entry creates a new one.
                if (CameraTarget == null)
                {
                    CameraTarget = new CameraTargetActor(this);
                    AddActor(CameraTarget);
                    camera.SetTarget(CameraTarget);
                }
                player.CanPlayerControll = false;
            }
            else
            {
                player.CanPlayerControll = true;
                if (CameraTarget != null)
                {
                    CameraTarget.BeVanished();
                    CameraTarget = null;
                }
            }


            // Physics is stepped after camera mode and player control are settled for this frame.
            world.Calculate();

            // Pause opens only after more than 10 frames since Time was last reset and only while
            // the player is alive. A click right after a start or retry is ignored.
            if (IO.GetPauseKeyState() == KeyState.CLICKED && this.Time > 10 && !PlayerData.IsPlayerDead())
            {
                PauseScene PauseScene = new PauseScene(this.ParentStageManager);
                Core.AddScene(PauseScene);
            }

            if (ParentStageManager.ThisWorld == Common.WorldList.World3 || int.Parse(mapData.SubParameter) == 3)
            {
                //ランダムで生成
                if (Common.random.Next(600) <= 1)
                {
                    Vector2D MapSizeCount = GetMapSizeCount() * 64;
                    Vector2D Pos = new Vector2D(MapSizeCount.X, (float)Common.random.NextDouble() * MapSizeCount.Y);
                    bool HoshigusaFlag = false;
                    if (Common.random.Next(100) % 2 == 0)
                        HoshigusaFlag = true;
                    Cloud c = new Cloud(Pos, new Vector2D(-0.5f, 0), HoshigusaFlag);
                    AddActor(c);
                }
                // A bottom-row cloud enters at the right edge every 640 frames, including frame 0.
                if (Time % 640 == 0)
                {
                    Vector2D MapSizeCount = GetMapSizeCount() * 64;
                    Cloud c = new Cloud(new Vector2D(MapSizeCount.X, MapSizeCount.Y - 64.0f - 16.0f), new Vector2D(-0.5f, 0), true);
                    AddActor(c);
                }
            }

            // Reset last so the flag covers only the frame in which it was set.
            IsPlayerWarpOnThisFrame = false;
            Time++;
        }

        public override void OnVanish()
        {
            this.world.Release();
        }
        public Common.StageParams GetStageparams()
        {
            return this.StageParams;
        }
        public void SetStageParams(Common.StageParams SP)
        {
            this.StageParams = SP;
        }

        public Common.PlayerData GetPlayerdata()
        {
            return this.PlayerData;
        }
        public void SetPlayerData(Common.PlayerData PD)
        {
            this.PlayerData = PD;
        }


        public Vector2D GetInitPlayerPosition()
        {
            return this.ParentStageManager.PlayerPosition;
        }

        public World GetWorld()
        {
            return this.world;
        }

        public void Start()
        {
            this.IsUpdated = true;
        }

        public void Stop()
        {
            this.IsUpdated = false;
        }

        public Camera GetCamera()
        {
            return this.camera;
        }

        /// <summary>
        /// Converts a world position to a screen position and decides whether to draw. The camera
        /// sits at 50% of the screen width and 45% of its height. Example: with a 640 x 480 screen
        /// and the camera at (1000, 500), an actor at (1000, 500) draws at (320, 216) before shake.
        /// </summary>
        protected override bool ChangeDrawValues(ref Vector2D position, ref int DrawingPriority, Vector2D size)
        {
            Vector2D Shake = new Vector2D();
            if (IsShake)
            {
                // NextDouble() - 0.5 lies in [-0.5, 0.5), so the shake moves each axis by less
                // than half its strength either way.
                Shake.X = ShakeStrength.X * (float)(Common.random.NextDouble() - 0.5);
                Shake.Y = ShakeStrength.Y * (float)(Common.random.NextDouble() - 0.5);
            }
            position.X = position.X - (camera.Position.X - (int)(Common.GameResolution.X * 0.5f) + Shake.X);
            position.Y = position.Y - (camera.Position.Y - (int)(Common.GameResolution.Y * 0.45f) + Shake.Y);

            Expand.ToInteger(position);

            // An actor is culled only when it lies more than its own size outside the screen.
            // Example: size 64 and X = -65 returns false, while X = -64 still draws.
            int MinX = -(int)size.X;
            int MinY = -(int)size.Y;
            int MaxX = (int)(Common.GameResolution.X) + (int)size.X;
            int MaxY = (int)(Common.GameResolution.Y) + (int)size.Y;

            if (position.X > MaxX) return false;
            if (position.Y > MaxY) return false;
            if (position.X < MinX) return false;
            if (position.Y < MinY) return false;


            return true;
        }

        public Vector2D GetMapSizeCount()
        {
            return new Vector2D(this.mapData.Width, this.mapData.Height);
        }

        /// <summary>
        /// Restores the saved HP to 3 and stops the UI updating. With PlayerRest below 0 the stage
        /// manager's game over runs and this scene stops. Otherwise the scene changes to itself
        /// with the value 30 and Initialize runs to restart the room.
        /// </summary>
        public void PlayerDead()
        {
            this.ParentStageManager.GetSavedPlayerData().SetHP(3);

            this.ParentStageManager.GetStageUIScene().IsUpdated = false;
            if (this.ParentStageManager.GetSavedPlayerData().PlayerRest < 0)
            {
                this.ParentStageManager.GameOver();
                this.IsUpdated = false;
            }
            else
            {
                Common.sceneManager.CreateSceneChanger(this, this, 30, false, Initialize);
            }
        }

        /// <summary>
        /// Hands the goal to the stage manager and stops updating this room.
        /// </summary>
        public void StageGoal()
        {
            this.ParentStageManager.StageGoal();
            this.IsUpdated = false;
        }

        public int GetSceneID()
        {
            return this.SceneID;
        }

    }
}
