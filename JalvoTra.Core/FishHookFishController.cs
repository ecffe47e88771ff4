/*
 * Sets up a lane-based fish hook level. The constructor builds a fixed pool of disabled fish and a
 * stack of horizontal lanes, and Update then drives only the lanes that were created. Lanes work
 * with the pool by index: GetNextFishIndex hands out a free fish and AddFishToLayer puts chosen
 * fish on the drawing layer. One slot in the lane stack becomes a safe zone holding bobbing
 * waste-can bubbles instead of fish. The gold fish, swarmer, sound and hit-check members return
 * null or zero or do nothing here.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using VallaTo.Common;
using VallaTo.ObjectModel;
using VallaTo.Physics;
using VallaTo.SceneManagement;
using VallaTo.ResourceComponent;
using Microsoft.Xna.Framework.Content;
using VallaTo;




namespace JalvoTra.Core
{
    public class FishHookFishController : IFishControl
    {
        /// <summary>
        /// Size of the fish pool that Assemble fills once; lanes then refer to these fish by array
        /// index.
        /// </summary>
        const int MaxFish = 50;
        private IGameScene _GameScene;
        private ResourceManager _GameRes;
        private ContentManager _Content;
        private SceneLayer _FishLayer;
        private FishLane[] _Lanes;
        private Fish[] _Fishes;
        /// <summary>
        /// The lane slot the safe zone is placed above, from 0 to 4, set from the level number in
        /// Assemble.
        /// </summary>
        private int _SafeZoneIndex;
        private float SafeZoneHeight = VallaTo.Common.PELRIVIKGlobal.Resolution.Y * 0.185f;
        private float LaneStart = 40f;
        private float LaneHeight = 96f;
        /// <summary>
        /// One entry per lane slot from top to bottom; its length sets how many slots Assemble
        /// makes, so LaneMaxFish must be at least as long.
        /// </summary>
        private float[] LaneSpeeds = new float[] { 0.2f, 0.35f, 0.55f, 0.7f, 1.25f };
        private int[] LaneMaxFish = new int[] { 3, 2, 4, 5, 4 };
        public FishHookFishController(IGameScene gameScene, ResourceManager gameRes, ContentManager content, SceneLayer fishLayer)
        {
            _GameScene = gameScene;
            _GameRes = gameRes;
            _Content = content;
            _FishLayer = fishLayer;
            Assemble();
        }
        public Fish[] Fishes { get { return _Fishes; } }
        public Fish GoldFish { get { return null; } }
        /// <summary>
        /// Spaces NumberWasteCanBubbles bubbles evenly across the screen width at the safe zone's
        /// height, dividing by count+1 so none sit on an edge. With a 1280-wide screen and 3
        /// bubbles, xDelta is 320 (x of 320, 640 and 960), and ampl is 1280/3/2, which whole-number
        /// division makes 213.
        /// </summary>
        private void CreateWasteCanBubbles(float yPos)
        {
            TextureResource tr = _GameRes.GetTextureResource("Bubble");
            if (LevelData.Instance.NumberWasteCanBubbles == 0)
            {
                return;
            }
            int count = LevelData.Instance.NumberWasteCanBubbles;
            float ampl = PELRIVIKGlobal.Resolution.X / count / 2;
            float xDelta = PELRIVIKGlobal.Resolution.X / (count + 1);
            float rotStart = 0f;
            // Moves down by half the difference between the safe zone and a lane, centring a
            // lane-height band inside the taller zone.
            yPos += (SafeZoneHeight - LaneHeight)/2f;
            for (int i = 0; i < count; i++)
            {
                Vector2 pos = new Vector2(xDelta * (i + 1), (float)yPos);
                PELRIVIKObject wasteContainer = PELRIVIKObjectFactory.Create2DAnimatedSprite("FloatingBubble",
                    tr, "Bubble", pos, 0f, new Vector2(0.45f, 0.45f));
                wasteContainer.DrawLinkedObjectsFirst = true;
                wasteContainer.IndependentEnablement = true;
                new TransformController2D(wasteContainer);
                new Physics2DObject(wasteContainer, (int)PhysicsIDS.WasteCanBubble);
                PELRIVIKObjectFactory.Create2DLinkedSprite(wasteContainer, "InnerObject", tr, "WasteContainer", 
                    Vector2.Zero, 0f, new Vector2(0.8f, 0.8f), Vector4.One);
                // Each bubble starts its bob a quarter turn after the previous one, and the
                // starting Offset of cos(rotStart)*ampl matches that phase: 213, 0, -213 and 0 for
                // the first four bubbles in the example above.
                wasteContainer.TransformController2D.SetBobbingMotion(rotStart, 0.25f * LevelData.Instance.WasteCanSpeedMultiplier, ampl, true);
                wasteContainer.Transform2D.Offset = new Vector2((float)Math.Cos(rotStart) * ampl, 0);
                rotStart += MathHelper.PiOver2;
                _GameScene.Physics.AddCollider(wasteContainer);
                _FishLayer.AddObject(wasteContainer);
            }
        }
        /// <summary>
        /// At night, "Day" in the definition's resource group is replaced by "Night" before "Res_"
        /// plus that name is loaded, so night artwork is chosen by naming alone. The fish's object
        /// is added to the scene's colliders before it is returned.
        /// </summary>
        private Fish CreateFish(string ID)
        {
            FishDefinition fd = GameData.Instance.FishDefinitions[ID];
            string resString = SaveData.Instance.IsNight() ? fd.ResourceGroup.Replace("Day", "Night") : fd.ResourceGroup;
            ResourceManager rm = _Content.Load<ResourceManager>("Res_" + resString);
            Fish f = new Fish(_GameScene, this, ID, fd, PhysicsIDS.Fish, 0, rm, true);
            _GameScene.Physics.AddCollider(f.PELRIVIKFish);
            return f;
        }
        private void Assemble()
        {
            // Cycles the safe zone through the five slots by level: level 1 puts it at slot 0,
            // level 3 at slot 2, and level 6 back at slot 0.
            _SafeZoneIndex = (SaveData.Instance.GetLevel() - 1) % 5;
            _Fishes = new Fish[MaxFish];
            for (int i = 0; i < _Fishes.Length; i++)
            {
                // All 50 slots cycle through the standard fish IDs, so with 20 IDs slot 23 uses ID
                // 3.
                int index = WrapIndex(i, GameData.Instance.StandardFishIDS.Count);
                _Fishes[i] = CreateFish(GameData.Instance.StandardFishIDS[index]);
                _Fishes[i].ImplementedStates = FishBehaviour.None;
                _Fishes[i].PELRIVIKFish.Transform2D.Scale = new Vector2(0.7f, 0.7f);
                _Fishes[i].PELRIVIKFish.Transform2D.InitialScale = _Fishes[i].PELRIVIKFish.Transform2D.Scale;
                // BaseSize is the far right and bottom edge of the bounds (width plus X, height
                // plus Y), read after the 0.7 scale is applied.
                _Fishes[i].BaseSize = new Vector2(_Fishes[i].PELRIVIKFish.BoundingShape.Bounds.Width + _Fishes[i].PELRIVIKFish.BoundingShape.Bounds.X,
                    _Fishes[i].PELRIVIKFish.BoundingShape.Bounds.Height + _Fishes[i].PELRIVIKFish.BoundingShape.Bounds.Y);
                // Pool fish start disabled, and GetNextFishIndex treats disabled fish as free.
                _Fishes[i].Disable();
                _Fishes[i].PELRIVIKFish.PhysicsObject2D.Resting = false;
                _Fishes[i].PELRIVIKFish.PhysicsObject2D.MaxVelocity = 40000;
            }
            _Lanes = new FishLane[LaneSpeeds.Length];
            int laneCount = LevelData.Instance.NumberActiveLanes;
            // A coin toss picks the first slot's direction, and each later slot flips it, so
            // neighbouring lanes move in opposite directions.
            int dir = RandomHelper.NextInt(0, 100) >= 50 ? -1 : 1;
            float yPos = LaneStart;
            for (int i = 0; i < _Lanes.Length; i++)
            {
                float speed = LaneSpeeds[i] * LevelData.Instance.LaneSpeedMultiplier;
                // The safe zone goes above slot i and pushes this and every lower lane down by
                // SafeZoneHeight. With index 1, lane 0 sits at 40, the bubbles at 136, and lane 1
                // at 136 plus SafeZoneHeight.
                if (_SafeZoneIndex == i)
                {
                    CreateWasteCanBubbles(yPos);
                    yPos += SafeZoneHeight;
                }
                // Slots at or beyond NumberActiveLanes stay null, but yPos and dir still advance,
                // so active lanes keep their places. A lane's fish cap is the smaller of its slot
                // limit and the level's per-lane count, and the last argument alternates 1 and 2
                // by slot.
                if (i < laneCount)
                {
                    _Lanes[i] = new FishLane(this, yPos, dir, speed, 
                        Math.Min(LaneMaxFish[i], LevelData.Instance.NumberFishPerLane), i % 2 == 0 ? 1 : 2);
                }
                dir = -dir;
                    yPos += LaneHeight;
            }
        }
        /// <summary>
        /// Maps index into 0 to max-1: non-negative values are taken modulo max, and negative ones
        /// use their absolute value first. With max 20, 52 gives 12 and -3 gives 3.
        /// </summary>
        private int WrapIndex(int index, int max)
        {
            if (index >= max)
            {
                index = index % max;
            }
            else if (index < 0)
            {
                index = Math.Abs(index) % max;
            }
            return index;
        }
        public void ActivateSwarmersPosition(Vector2 position)
        {
        }
        public void ActivateGoldFish()
        {
        }
        public void DisableGoldfish()
        {
        }
        public void PlayFishSound(Fish fish, bool hit)
        {
        }
        public int CheckFishHit(Bubble bub, ref int fishCount)
        {
            return 0;
        }
        public void FishDestroyed(Fish fish)
        {
        }
        /// <summary>
        /// Indexes out of range and empty slots are skipped, including the -1 that GetNextFishIndex
        /// returns when nothing is free.
        /// </summary>
        public void AddFishToLayer(int[] indexes)
        {
            for (int i = 0; i < indexes.Length; i++)
            {
                if (indexes[i] >= 0 && indexes[i] < _Fishes.Length && _Fishes[indexes[i]] != null)
                {
                    _FishLayer.AddObject(_Fishes[indexes[i]].PELRIVIKFish);
                }
            }
        }
        /// <summary>
        /// Picks a random free fish whose IsSpecial flag matches. The first pass counts matching
        /// disabled fish, and the second walks them again and returns the slot of the pos-th one,
        /// counting from one. Returns -1 when none match, so callers must check before indexing.
        /// </summary>
        public int GetNextFishIndex(bool special)
        {
            int avail = 0;
            for (int i = 0; i < _Fishes.Length; i++)
            {
                if (!_Fishes[i].PELRIVIKFish.Enabled && _Fishes[i].Definition.IsSpecial == special)
                {
                    avail++;
                }
            }
            if (avail > 0)
            {
                int pos = RandomHelper.NextInt(avail) + 1;
                int count = 0;
                for (int i = 0; i < _Fishes.Length; i++)
                {
                    if (!_Fishes[i].PELRIVIKFish.Enabled && _Fishes[i].Definition.IsSpecial == special)
                    {
                        count++;
                        if (count == pos)
                        {
                            return i;
                        }
                    }
                }
            }
            return -1;
        }
        public void Update(float dt)
        {
                // Null slots are the lanes Assemble left inactive.
                for (int i = 0; i < _Lanes.Length; i++)
                {
                    if (_Lanes[i] != null)
                    {
                        _Lanes[i].Update(dt);
                    }
                }
        }
    }
}
