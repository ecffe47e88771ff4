namespace JalvoTra.Core
{
    using System;
    using VallaTo.Common;
    using VallaTo.ObjectModel;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input.Touch;

    /// <summary>
    /// Handles a series of menu buttons arranged in a wheel.
    /// </summary>
    public class MenuWheel
    {
        /// <summary>
        /// 270 degrees in radians, which is the start of the upper-left quadrant of the wheel.
        /// </summary>
        private const float Rad270 = 3f * MathHelper.Pi / 2f;

        /// <summary>
        /// Wheel Center Point.
        /// </summary>
        private Vector2 _CentrePoint;
        
        /// <summary>
        /// Space between wheels.
        /// </summary>
        private int _XSpacing;

        /// <summary>
        /// Menu Function Collection.
        /// </summary>
        private MenuItem[] _Menus;

        /// <summary>
        /// Menu Count
        /// </summary>
        private int _MenuCount;

        /// <summary>
        /// Selected Options
        /// </summary>
        private int _SelectedIndex;

        /// <summary>
        /// Projected Options.
        /// </summary>
        private int _ProjectedIndex;
        
        /// <summary>
        /// Scrolling Direction.
        /// 0 -> None.
        /// -1 -> Left.
        /// 1 -> Right.
        /// </summary>
        private int _ScrollDir;

        /// <summary>
        /// Menu Offset X.
        /// </summary>
        private float _MenuOffsetX;

        /// <summary>
        /// Timer.
        /// </summary>
        private float _Timer;

        /// <summary>
        /// Initialises a new instance of the <see cref="MenuWheel"/> class.
        /// </summary>
        /// <param name="centrePoint">Wheel's Centre Point.</param>
        /// <param name="xSpacing">Spacing between Menu Items.</param>
        /// <param name="menus">Menu Options.</param>
        public MenuWheel(Vector2 centrePoint, int xSpacing, params MenuItem[] menus)
        {
            this._CentrePoint = centrePoint;
            this._XSpacing = xSpacing;
            this._Menus = menus;
            this._MenuCount = this._Menus.Length;
            // The saved index is used as-is, so it must be below the number of menus passed in.
            this._SelectedIndex = SaveData.Instance.MenuWheelIndex;
            for (int index = 0; index < menus.Length; index++)
            {
                //Establish Transform Controllers and position menus.
                if (this._Menus[index].PELRIVIKMenu.TransformController2D == null)
                {
                    // The controller attaches itself to the object; the constructed instance is
                    // not kept here.
                    new TransformController2D(this._Menus[index].PELRIVIKMenu);
                }
                this._Menus[index].AlignTextBottom();
                // Every item is deactivated first so that only the selected one fades its text
                // back in.
                this._Menus[index].Active = false; //Trigger deactivation animations.
            }
            this.SetMenuPositions();
            this._Menus[this._SelectedIndex].Active = true;
        }

        #region Bounds
        /// <summary>
        /// Wraps between index bounds.
        /// </summary>
        /// <param name="value">Value to Wrap.</param>
        /// <returns>Bounded Value.</returns>
        private int WrapIndex(int value)
        {
            // This wrap only handles values down to -_MenuCount; a scroll step is at most one, so
            // -1 becomes _MenuCount-1.
            int index = value;
            
            if (index >= this._MenuCount)
            {
                index %= this._MenuCount;
            }

            if (index < 0)
            {
                index = this._MenuCount + value;
            }
            
            return index;
        }

        /// <summary>
        /// Wraps an angle around the bottom of the wheel.
        /// </summary>
        /// <param name="angle">Angle to bound.</param>
        /// <returns>Wrapped Angle.</returns>
        private float WrapWheel(float angle)
        {
            float bounded = MathHelper.WrapAngle(angle);
            // Angles in the back half of the wheel (90 to 270 degrees) are skipped ahead. Items
            // therefore jump from the right edge to the left edge instead of passing behind.
            if (bounded > MathHelper.PiOver2 && bounded < Rad270)
            {
                bounded = Rad270 + (bounded - MathHelper.PiOver2);
            }
            
            return bounded;
        }
        #endregion

        /// <summary>
        /// Sets the menu positions.
        /// </summary>
        private void SetMenuPositions()
        {
            // Items are spread over half a turn. With 4 menus each sits 45 degrees apart, and the
            // selected one is at angle 0, centred at full scale.
            float anglePerMenu = MathHelper.Pi / this._MenuCount;
            float startPoint = MathHelper.TwoPi + (anglePerMenu * this._MenuOffsetX);
            for (int menu = 0; menu < this._MenuCount; menu++)
            {
                int actual = this.WrapIndex(this._SelectedIndex + menu);
                Vector2 pos = this._CentrePoint;
                pos.X += ((float)Math.Sin(startPoint) * this._XSpacing);
                // Scale and alpha fall from 1 at the centre to 0.2 at the sides, following sin of
                // the wheel angle.
                float scaleInterp = 1.0f - Math.Abs((float)Math.Sin(startPoint));
                startPoint = this.WrapWheel(startPoint + anglePerMenu);
                float scaleCalc = (MathHelper.Lerp(0.2f, 1f, scaleInterp));
                Vector2 scale = new Vector2(scaleCalc, scaleCalc);
                float alpha = scale.X;
                this._Menus[actual].PELRIVIKMenu.Transform2D.Position = pos;
                // A tap scale animation in progress takes precedence over the wheel scale.
                if (!this._Menus[actual].PELRIVIKMenu.TransformController2D.IsScaling)
                {
                    this._Menus[actual].PELRIVIKMenu.Transform2D.Scale = scale;
                }
                this._Menus[actual].SetTextScale(scale);
                this._Menus[actual].PELRIVIKMenu.Sprite2D.ComponentColor = new Vector4(alpha, alpha, alpha, alpha);
            }
        }

        /// <summary>
        /// Scrolls the wheel.
        /// </summary>
        /// <param name="direction">Direction to scroll in.</param>
        /// <returns>
        /// False if action not allowed to scroll.
        /// True otherwise.
        /// </returns>
        public bool ScrollWheel(int direction)
        {
            // A new scroll is refused while one is animating, and direction 0 is ignored.
            if ((direction == 0) || (this._ScrollDir != 0))
            {
                return false;
            }
            this._ScrollDir = -direction;
            this._Menus[this._SelectedIndex].Active = false;
            this._ProjectedIndex = this.WrapIndex(this._SelectedIndex + this._ScrollDir);
            // The target is activated at the start so its text fades in during the 0.4 second
            // spin.
            this._Menus[this._ProjectedIndex].Active = true;
            this._Timer = 0f;
            return true;
        }

        /// <summary>
        /// Checks a menu hit.
        /// </summary>
        /// <param name="position">Position to check against.</param>
        public MenuItem MenuTapped(Vector2 position)
        {
            MenuItem hitMenu = null;
            for (int menu = 0; menu < this._Menus.Length; menu++)
            {
                if (this._Menus[menu].PELRIVIKMenu.PositionOverlap(position) && this._Menus[menu].Active)
                {
                    hitMenu = this._Menus[menu];
                    this._Menus[menu].PELRIVIKMenu.TransformController2D.SetScaleTransform(new Vector2(0.8f, 0.8f), Global.MenuDelayTime / 2f, true);
                    break;
                }
            }
            return hitMenu;
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        public void Update(float dt)
        {
            this.SetMenuPositions();
            if (this._ScrollDir != 0)
            {
                this._Timer += dt;
                float pace = Math.Min(1f, this._Timer / 0.4f);
                // The offset eases from 0 to one item step. At the end the selection is committed
                // and saved, and the offset returns to 0, so the layout does not jump.
                this._MenuOffsetX = MathHelper.SmoothStep(0f, -this._ScrollDir, pace);
                if (pace == 1f)
                {
                    this._ScrollDir = 0;
                    this._SelectedIndex = this._ProjectedIndex;
                    SaveData.Instance.MenuWheelIndex = this._SelectedIndex;
                    this._MenuOffsetX = 0f;
                }
            }
        }
    }
}
