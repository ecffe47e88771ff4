/*
 * A game-world entity that holds optional parts: a 2D or 3D transform, a physics body, a sprite or
 * text, a transform controller and a bounding shape. Objects form a tree through the linked-object
 * list and a Parent back-reference. Update drives each part in a fixed order, recurses into
 * children, then counts down the inactive, enabled and on/off timers. RecalculateBoundingShape
 * sizes the bounding shape from the sprite or text, then walks the subtree to grow FullBounds over
 * children that extend the boundary. Only one of Transform2D and Transform3D is built, depending
 * on the constructor, and most 2D members expect the 2D one.
 */
#region using

using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using VallaTo.Common;

#endregion

namespace VallaTo.ObjectModel
{
    /// <summary>
    /// Represents a entity in the game world.
    /// </summary>
    public class PELRIVIKObject
    {
        #region Fields

        /// <summary>
        /// Hash of mID, refreshed by the ID setter.
        /// </summary>
        private int mHashID;
        
        private string mID;
        
        private bool mActive = true;

        /// <summary>
        /// Seconds left before the object turns active again; Update counts it down through the
        /// InactiveTimer setter.
        /// </summary>
        private float _InactiveTimer;

        private bool mEnabled = true;
        
        /// <summary>
        /// Seconds the object stays enabled; Update counts it down through EnabledTimer, which
        /// disables the object once it reaches zero.
        /// </summary>
        private float _EnabledTimer;

        /// <summary>
        /// Accumulates dt against OnOffTime and keeps the remainder after each toggle.
        /// </summary>
        private float _OnOffTimer;

        /// <summary>
        /// Child objects, updated after this one in Update and walked by the recursive helpers.
        /// </summary>
        private List<PELRIVIKObject> mLinkedObjects;
        
        /// <summary>
        /// Set by AddLinkedObject and InsertLinkedObject, cleared by RemoveLinkedObject.
        /// </summary>
        private PELRIVIKObject mParent;
        
        private Physics2DObject mPhysicsObject2D;
        
        /// <summary>
        /// Null for objects built with the 3D constructors.
        /// </summary>
        private Transform2D mTransform2D;

        /// <summary>
        /// Null for objects built with the 2D constructors.
        /// </summary>
        private Transform3D _Transform3D;
        
        /// <summary>
        /// Set true by UnlinkAllObjects, false on add or insert, and to the inverse of the flag
        /// passed to Enable(bool).
        /// </summary>
        private bool mUnlinkTransform;

        /// <summary>
        /// Normally assigned by the TransformController2D constructor, which registers itself here.
        /// </summary>
        private TransformController2D _TransformController2D;
        
        private BoundingShape mBoundingShape;
        
        /// <summary>
        /// Own bounds grown by descendants with ExtendsBoundary; refreshed only by
        /// RecalculateBoundingShape.
        /// </summary>
        private Rectangle mFullBounds;

        private bool mExtendsBoundary;
        
        private Sprite2D mSprite2D;

        private SpriteText mSpriteText;

        private int mTag;

        private object mObjectTag;

        #endregion

        #region Initialization

        public PELRIVIKObject(Vector2 position, float orientation) : this(position, orientation, Vector2.One) { }

        public PELRIVIKObject(Vector2 position, float orientation, Vector2 scale)
        {
            // Transform3D stays null on this path.
            mTransform2D = new Transform2D(this, position, orientation, scale);
            mLinkedObjects = new List<PELRIVIKObject>(32);
        }
        
        public PELRIVIKObject(Vector3 position, Quaternion orientation) : this(position, orientation, Vector3.One) { }

        public PELRIVIKObject(Vector3 position, Quaternion orientation, Vector3 scale)
        {
            // Transform2D stays null, so AddLinkedObject and InsertLinkedObject skip matrix and
            // bounds work for this object.
            _Transform3D = new Transform3D(this, position, orientation, scale);
            mLinkedObjects = new List<PELRIVIKObject>(32);
        }
        #endregion

        #region Properties

        public string ID { 
            get { return mID; }
            // The value must not be null, because its hash is taken at once.
            set { mID = value; mHashID = mID.GetHashCode(); }
        }
        
        public bool Active {
            get { return mActive; }
            // Clearing the timer stops a pending countdown from reactivating the object. Setting
            // true while the timer is still positive lasts only until the next Update, which
            // rewrites mActive from the timer.
            set { mActive = value; if (mActive == false) _InactiveTimer = 0; }
        }

        public float InactiveTimer
        {
            get { return _InactiveTimer; }
            // A positive value deactivates and a zero or negative one reactivates. For example,
            // 2.0 counted down by four updates with dt 0.5 reaches 0 and the object turns active.
            set { _InactiveTimer = value; if (_InactiveTimer > 0) mActive = false; else mActive = true; }
        }
        
        public float EnabledTimer {
            get { return _EnabledTimer; }
            // While positive, each set calls Enable, which also sets Active and relinks the
            // transform. Setting zero disables at once.
            set { _EnabledTimer = value; if (_EnabledTimer > 0) Enable(); else Disable(); }
        }
        
        public bool Enabled { 
            get { return mEnabled; }
            // Unlike Enable and Disable, this leaves mActive alone.
            set { mEnabled = value;  }
        }
        
        public bool IndependentEnablement { get; set; }

        /// <summary>
        /// When positive, Update toggles the scale between zero and the initial scale every
        /// OnOffTime seconds. This needs a TransformController2D.
        /// </summary>
        public float OnOffTime { get; set; }
        
        public List<PELRIVIKObject> LinkedObjects {
            // The live list; changing it directly skips the Parent bookkeeping done by the add,
            // insert and remove methods.
            get { return mLinkedObjects; }
        }
        
        public PELRIVIKObject Parent { 
            get { return mParent; }
            // Written on the child by this class's linking methods.
            protected set { mParent = value; }
        }
        
        public Physics2DObject PhysicsObject2D {
            get { return mPhysicsObject2D; }
        }
        
        public Transform2D Transform2D {
            get { return mTransform2D; }
        }

        public Transform3D Transform3D
        {
            get { return _Transform3D; }
        }

        public bool UnlinkTransform {
            get { return mUnlinkTransform; }
            set { mUnlinkTransform = value; }
        }
        
        public bool UnlinkRotationTransform { get; set; }
        
        public TransformController2D TransformController2D {
            get { return _TransformController2D; }
            set { _TransformController2D = value;}
        }
        
        public BoundingShape BoundingShape {
            get { return mBoundingShape; }
            set { mBoundingShape = value; }
        }
        
        public Rectangle FullBounds {
            get { return mFullBounds; }
        }

        public bool ExtendsBoundary {
            get { return mExtendsBoundary; }
            set { mExtendsBoundary = value; }
        }
        
        public Sprite2D Sprite2D {
            get { return mSprite2D; }
        }

        public SpriteText SpriteText
        {
            get { return mSpriteText; }
        }



        public bool DrawLinkedObjectsFirst { get; set; }

        public int Tag {
            get { return mTag; }
            set { mTag = value; }
        }
        
        public object ObjectTag {
            get { return mObjectTag; }
            set { mObjectTag = value; }
        }

        public SpriteEffects SpriteEffect
        {
            get 
            {
                if (mSprite2D != null)
                {
                    return mSprite2D.SpriteEffect;
                }
                return SpriteEffects.None;
            }
            set
            {
                // Children are updated only when this object has a sprite, so the change stops at
                // the first object in a branch that has none.
                if (mSprite2D != null)
                {
                    mSprite2D.SpriteEffect = value;
                    for (int i=0 ; i<mLinkedObjects.Count ; i++)
                    {
                        mLinkedObjects[i].SpriteEffect = value;
                    }
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Walks the subtree from pelrivik and widens current to cover each descendant with
        /// ExtendsBoundary and a bounding shape, skipping this object. The vectors store Y in X and
        /// X in Y, which is why top reads boundingTop.X. Example: current (0,0,10,10), child offset
        /// (20,5), shape from (0,0) to (4,4) gives boundingTop (5,20), boundingBottom (9,24), and
        /// the result is x 0, y 0, width 24, height 10. Coordinates are truncated to int.
        /// </summary>
        private Rectangle GetExtendedBounds(PELRIVIKObject pelrivik, Rectangle current)
        {
            if (pelrivik.ExtendsBoundary && !pelrivik.Equals(this) && pelrivik.BoundingShape != null)
            {
                Vector2 boundingTop = new Vector2(pelrivik.Transform2D.TotalRelativeOffset.Y + pelrivik.BoundingShape.Bounds.Y, pelrivik.Transform2D.TotalRelativeOffset.X + pelrivik.BoundingShape.Bounds.X);
                Vector2 boundingBottom = new Vector2(pelrivik.Transform2D.TotalRelativeOffset.Y + pelrivik.BoundingShape.RightBottom.Y, pelrivik.Transform2D.TotalRelativeOffset.X + pelrivik.BoundingShape.RightBottom.X);

                int top = (int)MathHelper.Min(boundingTop.X, current.Top);
                int left = (int)MathHelper.Min(boundingTop.Y, current.Left);

                int bottom = (int)MathHelper.Max(boundingBottom.X, current.Bottom);
                int right = (int)MathHelper.Max(boundingBottom.Y, current.Right);

                current.Height = bottom - top;
                current.Y = top;
                current.X = left;
                current.Width = right - left;
                
            }
            // Children are visited even when the parent branch does not extend the boundary.
            for (int i = 0; i < pelrivik.LinkedObjects.Count; i++)
            {
                current = GetExtendedBounds(pelrivik.LinkedObjects[i], current);
            }
            return current;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Determines if the passed in position overlaps this sprite.
        /// </summary>
        /// <param name="position">Position that will be tested for an overlap the sprite</param>
        public bool PositionOverlap(Vector2 position)
        {
            Vector2 tempVec;
            // The identity matrix tests against the untransformed corner.
            return PositionOverlap(position, Matrix.Identity, out tempVec);
        }
        
        /// <summary>
        /// Needs a bounding shape. Only the top-left corner goes through transform; width and
        /// height are used untransformed. Edges count as inside. The result is false whenever there
        /// is no sprite. objectPosition receives the untransformed corner.
        /// </summary>
        public bool PositionOverlap(Vector2 position, Matrix transform, out Vector2 objectPosition)
        {
            bool overlaps = false;
            //Calculate the true position of this sprite including it's origin
            Rectangle bounds = mBoundingShape.PositionBounds;

            objectPosition = new Vector2(bounds.Left, bounds.Top);           
            Vector2 positionExtent = Vector2.Transform(objectPosition, transform);

            if (mSprite2D != null && position.X >= positionExtent.X && position.X <= positionExtent.X + bounds.Width && position.Y >= positionExtent.Y && position.Y <= positionExtent.Y + bounds.Height)
            {
                overlaps = true;
            }
            return overlaps;
        }

        public Vector2 GetPosition()
        {
            Rectangle bounds = mBoundingShape.PositionBounds;            
            Vector2 objectPosition = new Vector2(bounds.Left, bounds.Top);
            // Subtracting the shape's own offset from the corner: a PositionBounds left of 110
            // with a Bounds X of -10 gives 120.
            objectPosition.X = objectPosition.X - mBoundingShape.Bounds.X;
            objectPosition.Y = objectPosition.Y - mBoundingShape.Bounds.Y;

            return objectPosition; 
        }
        
        public void Disable()
        {
            // Touches neither children nor timers.
            mActive = false;
            mEnabled = false;
        }

        public void Enable()
        {
            Enable(true);
        }
        
        public void Enable(bool enableLinkTransform)
        {
            mActive = true;
            mEnabled = true;
            // Passing false leaves the object unlinked from its parent transform.
            mUnlinkTransform = !enableLinkTransform;
        }
        
        public void RemoveLinkedObject(PELRIVIKObject pelrivikLinkedObject)
        {
            // Parent is cleared even if the object was not in the list. FullBounds keeps the
            // child's area until the next RecalculateBoundingShape.
            pelrivikLinkedObject.Parent = null;
            mLinkedObjects.Remove(pelrivikLinkedObject);
        }

        /// <summary>
        /// There is no duplicate check. Adding an object twice lists it twice, so it is updated
        /// twice per frame. An object linked to another parent stays in that parent's list.
        /// </summary>
        public void AddLinkedObject(PELRIVIKObject pelrivikLinkedObject)
        {
            pelrivikLinkedObject.Parent = this;
            pelrivikLinkedObject.UnlinkTransform = false;
            mLinkedObjects.Add(pelrivikLinkedObject);
            // The matrices are rebuilt before the bounds are recalculated, so the new child's
            // offset is current when FullBounds is extended. An object built in 3D has neither.
            if (mTransform2D != null)
            {
                mTransform2D.SetMatrices();

                RecalculateBoundingShape();
            }
        }

        public void AddLinkedObjects(params PELRIVIKObject[] pelrivikLinkedObjects)
        {
            // Null entries are skipped. Each add recalculates the bounds, so n children cause n
            // recalculations.
            for (int i = 0; i < pelrivikLinkedObjects.Length; i++)
            {
                if (pelrivikLinkedObjects[i] != null)
                {
                    this.AddLinkedObject(pelrivikLinkedObjects[i]);
                }
            }
        }
        
        public void InsertLinkedObject(PELRIVIKObject pelrivikLinkedObject, int index)
        {
            pelrivikLinkedObject.Parent = this;
            pelrivikLinkedObject.UnlinkTransform = false;
            // The index must be from 0 to Count, as List.Insert requires. Unlike AddLinkedObject,
            // this does not recalculate the bounding shape or FullBounds.
            mLinkedObjects.Insert(index, pelrivikLinkedObject);
            if (mTransform2D != null)
            {
                mTransform2D.SetMatrices();
            }
        }

        public void UnlinkAllObjects()
        {
            UnlinkAllObjects(true);
        }
        
        public void UnlinkAllObjects(bool active)
        {
            // Recurses through every descendant. Children keep their Parent and list place; only
            // their transform link and activity change. Passing false also zeroes their inactive
            // timers.
            for (int i=0 ; i<mLinkedObjects.Count ; i++)
            {
                mLinkedObjects[i].UnlinkTransform = true;
                mLinkedObjects[i].Active = active;
                mLinkedObjects[i].UnlinkAllObjects(active);
            }
        }
        
        public void ResetAllLinkedObjects()
        {
            ResetAllLinkedObjects(true);
        }
        
        /// <summary>
        /// The recursive call passes the flag on, so it applies to every descendant.
        /// </summary>
        public void ResetAllLinkedObjects(bool enable)
        {
            for (int i=0 ; i<mLinkedObjects.Count ; i++)
            {
                if (enable)
                {
                    // Enable also relinks the child's transform.
                    mLinkedObjects[i].Enable();
                }
                if (mLinkedObjects[i].PhysicsObject2D != null)
                {
                    // Physics stops whether or not enable is set.
                    mLinkedObjects[i].PhysicsObject2D.Stop();
                }
                mLinkedObjects[i].ResetAllLinkedObjects(enable);
            }
        }

        public void SetExplodeVelocity(int blastPower)
        {
            if (mPhysicsObject2D != null)
            {
                // A whole-degree value from RandomHelper.NextInt(0, 180), negated and converted to
                // radians. For 90 the impulse is (0, -blastPower).
                float randAngle = MathHelper.ToRadians(-RandomHelper.NextInt(0, 180));
                Vector2 impulse = new Vector2((float)(Math.Cos(randAngle) * blastPower), (float)(Math.Sin(randAngle) * blastPower));
                mPhysicsObject2D.ApplyImpulse(impulse);
                // Each child draws its own angle. Children of an object without physics receive
                // nothing.
                for (int i = 0; i < mLinkedObjects.Count; i++)
                {
                    mLinkedObjects[i].SetExplodeVelocity(blastPower);
                }
            }
        }
        
        public void SetPhysics2DObject(Physics2DObject physicsObject)
        {
            mPhysicsObject2D = physicsObject;
        }

        public void RecalculateBoundingShape()
        {
            Vector2 size = Vector2.One;
            Vector2 unitHandle = Vector2.Zero;
            // A sprite takes priority over text. With neither, or with empty text, the size is 1
            // by 1 and the handle is zero.
            if (mSprite2D != null)
            {
                size = mSprite2D.GetSize();
                unitHandle = mSprite2D.DrawRegion.Handle;
            }
            else if (mSpriteText != null && String.IsNullOrEmpty(mSpriteText.Text) == false)
            {
                size = mSpriteText.Font.MeasureString(mSpriteText.Text);
                unitHandle = mSpriteText.UnitHandle;
            }

            if (mBoundingShape != null)
            {
                // Reads mTransform2D.Scale, so this path needs a 2D object.
                mBoundingShape.Recalculate(size, unitHandle, mTransform2D.Scale);
            }
            else
            {
                // The first call builds the shape instead of passing size and handle.
                mBoundingShape = new BoundingShape(this, BoundingShapeType.BoundingBox);
            }

            // Starts from this object's own bounds; GetExtendedBounds only adds descendants.
            mFullBounds = GetExtendedBounds(this, mBoundingShape.Bounds);   
        }
        
        public void SetSprite2DComponent(Sprite2D sprite)
        {
            mSprite2D = sprite;
        }

        public void SetSpriteTextComponent(SpriteText text)
        {
            mSpriteText = text;
        }
        
        /// <summary>
        /// Runs whether or not the object is Active or Enabled. The order is physics, controller,
        /// transform, sprite, text, children, then this object's timers.
        /// </summary>
        public void Update(float dt)
        {
            if (mPhysicsObject2D != null)
            {
                mPhysicsObject2D.Update(dt);
            }

            if (_TransformController2D != null)
            {
                _TransformController2D.Update(dt);
            }

            if (mTransform2D != null)
            {
                mTransform2D.Update(dt);
            }

            if (mSprite2D != null)
            {
                mSprite2D.Update(dt);
            }

            if (mSpriteText != null)
            {
                mSpriteText.Update(dt);
            }
            
            //Update linked objects
            for (int i = 0; i < mLinkedObjects.Count; i++)
            {
                mLinkedObjects[i].Update(dt);
            }

            if (_InactiveTimer > 0)
            {
                // Goes through the setter, so crossing zero reactivates the object. A timer of 0.3
                // with dt 0.5 ends at -0.2 and is not counted further.
                InactiveTimer -= dt;
            }

            if (_EnabledTimer > 0)
            {
                // While still positive, the setter calls Enable again each frame. At zero or below
                // it calls Disable.
                EnabledTimer -= dt;
            }

            // Needs both mTransform2D and a controller. SetScaleTransform ignores requests while a
            // scale runs, so a toggle that comes within 0.8 s of the last one is dropped.
            if (OnOffTime > 0)
            {
                _OnOffTimer += dt;
                if (_OnOffTimer >= OnOffTime)
                {
                    // An X scale of zero or less counts as hidden, so the object grows back to
                    // InitialScale. Otherwise it shrinks to zero, with bounds recalculated each
                    // frame of the scale.
                    if (mTransform2D.Scale.X > 0)
                    {
                        _TransformController2D.SetScaleTransform(null, Vector2.Zero, .8f, false, false, true);
                    }
                    else
                    {
                        _TransformController2D.SetScaleTransform(null, mTransform2D.InitialScale, .8f, false, false, true);
                    }
                    // Keeps the overshoot: an OnOffTime of 2 with 2.1 accumulated leaves 0.1.
                    _OnOffTimer -= OnOffTime;
                }
            }
        }

        #endregion
    }
}
