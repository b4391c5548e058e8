/*
 * Hand-drawn two-segment toggle: the left half shows the list icon and the right half the text
 * "HAPPY HOURS". A tap counts only if it goes down and up in the same half. Moving into the other
 * half or off the view cancels it. A tap that changes the selection redraws the view and raises
 * SelectedIndexChanged. Setting SelectedIndex directly neither raises the event nor redraws.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

using HotspotShared;

namespace HotspotAndroid
{
    [global::Android.Runtime.Register("com/SegmentControl/SegmentControl")]
    public class SegmentControlView : View
    {
        public event EventHandler<int> SelectedIndexChanged;

        public int SelectedIndex { get; set; }

        /// <summary>
        /// -1 means no touch is being tracked; Up events compare against it.
        /// </summary>
        private int startingTouchIndex = -1;

        public SegmentControlView(Context context) : base(context)
        {
            Initialize();
        }

        public SegmentControlView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public SegmentControlView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        void Initialize()
        {
            this.SelectedIndex = 0;
        }

        public override bool OnTouchEvent (MotionEvent e)
        {
            var currentTouch = GetIndexForTouch (e.GetX ());

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    startingTouchIndex = GetIndexForTouch (e.GetX ());
                    break;

                case MotionEventActions.Move:
                    if (currentTouch != startingTouchIndex)
                        CancelTouch ();
                    break;

                case MotionEventActions.Up:
                    if (currentTouch == startingTouchIndex)
                        ProcessClick (currentTouch);
                    else
                        CancelTouch ();
                    break;

                case MotionEventActions.Cancel:
                case MotionEventActions.Outside:
                    CancelTouch ();
                    break;
            }
            
            // Every event is consumed so that the view keeps receiving the Move and Up events of a
            // gesture it started.
            return true;
        }

        /// <summary>
        /// A tap on the segment already selected, or outside the view (-1), changes nothing. The
        /// event is invoked without a null check, so a subscriber is needed before the first real
        /// change.
        /// </summary>
        private void ProcessClick (int index)
        {
            if (this.SelectedIndex != index && index >= 0)
            {
                this.SelectedIndex = index;
                this.Invalidate();
                this.SelectedIndexChanged(this, index);
            }
            CancelTouch ();
        }

        private void CancelTouch()
        {
            startingTouchIndex = -1;
        }

        /// <summary>
        /// Maps x to a half. For a width of 200: x = 99.9 gives 0, x = 100 gives 1, and x = 200 or
        /// -1 gives -1.
        /// </summary>
        private int GetIndexForTouch (float x)
        {
            if (x < 0 || x >= this.Width)
                return -1;

            if (x < this.Width / 2f)
                return 0;

            return 1;
        }

        private Paint GetPaint(bool isSelected, float lineWidth)
        {
            var paint = new Paint(PaintFlags.AntiAlias);
            paint.Color = isSelected ? Constants.HotspotOrange.AndroidColor : Android.Graphics.Color.White;
            paint.StrokeWidth = lineWidth;
            paint.SetStyle(Paint.Style.Fill);

            return paint;
        }

        public override void Draw (Canvas canvas)
        {
            var inset = AndroidUtilities.DipToPixels(this.Context, 1.5f);
            // For a canvas 60 px high the radius is ceil(10.2) = 11.
            var radius = (float)Math.Ceiling(canvas.Height * 0.17f); // that seems to be about the actual radius ratio in the image

            // the inset controls the thickness of the line around the edge, so inset amount shouldn't change
            var outlineRect = new RectF (0, 0, canvas.Width, canvas.Height);
            outlineRect.Inset (inset, inset);

            // region1 is the left half of the inset outline; region2 is a copy shifted right by
            // its own width, giving the right half.
            var region1 = new RectF(outlineRect.Left, outlineRect.Top, outlineRect.Left + outlineRect.Width() * 0.5f, outlineRect.Bottom);
            var region2 = new RectF(region1);
            region2.Offset(region1.Width(), 0);

            // draw backround rounded rect for each region
            var paint1 = GetPaint(this.SelectedIndex == 0, inset);
            var paint2 = GetPaint(this.SelectedIndex == 1, inset);

            canvas.DrawRoundRect(region1, radius, radius, paint1);
            canvas.DrawRoundRect(region2, radius, radius, paint2);

            // cover right corners of region1 with square
            var corner1 = new RectF(region1);
            // Covers region1 from 40% of its width to its right edge, so its inner corners become
            // square and only the outer left corners stay rounded.
            corner1.Left = corner1.Left + corner1.Width() * 0.4f;
            canvas.DrawRect(corner1, paint1);

            // cover left corners of region2 with square
            var corner2 = new RectF(region2);
            // Same for region2 from the left, squaring the corners where the two halves meet.
            corner2.Right = corner2.Right - corner2.Width() * 0.4f;
            canvas.DrawRect(corner2, paint2);

            // draw border
            var borderPaint = new Paint(PaintFlags.AntiAlias);
            borderPaint.Color = Constants.HotspotOrange.AndroidColor;
            borderPaint.StrokeWidth = inset;
            borderPaint.SetStyle(Paint.Style.Stroke);
            canvas.DrawRoundRect(outlineRect, radius, radius, borderPaint);

            // draw icon in region 1
            var icon = BitmapFactory.DecodeResource(this.Context.Resources, Resource.Drawable.listIcon);

            var iconHeight = outlineRect.Height() * 0.7f;
            // Keeps the bitmap's aspect ratio. With an outline 50 px high, the icon is 35 px high,
            // and a 64x48 bitmap gets a width of 64·35/48 ≈ 46.7.
            var iconWidth = icon.Width * iconHeight/icon.Height;

            var iconCenterRect = new RectF(region1.CenterX(), region1.CenterY(), region1.CenterX(), region1.CenterY());
            // A zero-size rectangle at region1's center is grown by negative insets to the icon
            // size, centering it.
            iconCenterRect.Inset(-iconWidth * 0.5f, -iconHeight * 0.5f);

            var iconColor = this.SelectedIndex == 0 ? Android.Graphics.Color.White : Constants.HotspotOrange.AndroidColor;
            var iconPaint = new Paint();
            iconPaint.SetColorFilter(new PorterDuffColorFilter(iconColor, PorterDuff.Mode.SrcAtop));
            canvas.DrawBitmap(icon, null, iconCenterRect, iconPaint);

            // draw text in region 2
            var textPaint = new Paint(PaintFlags.AntiAlias);
            textPaint.TextSize = AndroidUtilities.DipToPixels(this.Context, 11);
            textPaint.TextAlign = Paint.Align.Center;
            var textColor = this.SelectedIndex == 1 ? Android.Graphics.Color.White : Constants.HotspotOrange.AndroidColor;
            textPaint.Color = textColor;

            var text = "HAPPY HOURS";
            var bounds = new Rect ();
            textPaint.GetTextBounds(text, 0, text.Length, bounds);

            // DrawText takes a baseline, so adding half the text bounds' height to the center y
            // roughly centers the capitals vertically.
            canvas.DrawText(text, region2.CenterX(), region2.CenterY() + bounds.Height() * 0.5f, textPaint);


        }

    }
}
