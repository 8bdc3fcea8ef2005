/*
 * A fixed-size crosshair that belongs to a needle; its centre, truncated to whole pixels, is the
 * needle's rotation point. Its size comes from an embedded image and is used whenever the laid-out
 * size has a zero dimension. Arrow keys move it and repaint the needle's crosshair adorner, while
 * Back or Delete reach through the needle to its gauge and delete that gauge.
 */
using Racelogic.Utilities;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for NeedleCrossHair.xaml
    /// </summary>
    public partial class NeedleCrossHair : Element
    {
        public NeedleCrossHair(NeedleElement parent)
            : base(ElementType.NeedleCrossHair)
        {
            // Holds its parent needle through a WeakReference; key handling casts Target and
            // assumes the needle is still alive.
            this.ParentElement = new WeakReference(parent);
            // The image's pixel size becomes both the fallback size and the starting width and
            // height.
            Helper.GetImageSize(new Uri("pack://application:,,,/VBOXVideo;component/Images/CrossHair.png"), out double w, out double h);
            this.DefaultSize = new Size(w, h);
            this.Width = w;
            this.Height = h;
            this.InitializeComponent();
        }

        /// <summary>
        /// Half the size, truncated: a 21x21 crosshair gives (10,10).
        /// </summary>
        public override Point MaxMinLocationOffset => new Point((int)(this.Size.Width / 2), (int)(this.Size.Height / 2));

        /// <summary>
        /// Falls back to the image's default size while the laid-out size has a zero dimension.
        /// </summary>
        public override Size Size => base.Size.Width != 0 && base.Size.Height != 0 ? base.Size : this.DefaultSize;

        protected override bool CanSelectBackgroundImage => false;

        protected internal override bool IsParentElement => false;

        protected override SolidColorBrush SelectedBrush => Brushes.Blue;

        internal override bool CanResize => false;

        /// <summary>
        /// The centre of the crosshair, truncated to whole pixels.
        /// </summary>
        internal Point RotationPoint => new Point((int)(this.Location.X + (this.Size.Width / 2)),
                    (int)(this.Location.Y + (this.Size.Height / 2)));

        private Size DefaultSize { get; set; }

        protected internal override void OnKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Left:
                case Key.Right:
                case Key.Up:
                case Key.Down:
                    // The adorner is repainted only when Move returns true.
                    if (this.Move(e.Key))
                    {
                        ((NeedleElement)this.ParentElement.Target).CrossHairAdorner.InvalidateVisual();
                    }

                    e.Handled = true;
                    break;
                case Key.Back:
                case Key.Delete:
                    ((GaugeElement)((NeedleElement)this.ParentElement.Target).ParentElement.Target).DeleteElement.Execute(null);
                    e.Handled = true;
                    break;
                default:
                    base.OnKeyDown(sender, e);
                    break;
            }
        }

        internal void SetRotationPoint(Point newRotationPoint)
        {
            // The inverse of RotationPoint: a 20x20 crosshair given rotation point (50,30) is
            // placed at (40,20).
            this.SetLocation(new Point((int)(newRotationPoint.X - (this.Size.Width / 2)),
                (int)(newRotationPoint.Y - (this.Size.Height / 2))));
        }
    }
}
