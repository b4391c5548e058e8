/*
 * Android helpers for building screens: a click listener for delegates, bitmap decoding that
 * downsamples before cropping, and tinted state drawables for image buttons and switch thumbs.
 * Also here: span building for attributed text, edit-field setup from a line-edit model, and
 * rotating and square-cropping a photo into a JPEG file. The methods are independent static calls
 * with no shared state; GetFormattedText, built on AddSpan, is also reached through ToSpannable
 * and the card binders.
 */
using System;
using Android.Widget;
using Android.Graphics.Drawables;
using HotspotShared;
using Android.Content;
using Android.Util;
using Android.OS;
using Android.Graphics;
using Android.Support.V4.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Gms.Maps;

namespace HotspotAndroid
{
	/// <summary>
	/// Lets a C# delegate serve where Android expects a Java click listener; the delegate runs on
	/// each click.
	/// </summary>
	public class ActionClickListener : Java.Lang.Object, View.IOnClickListener
	{
		private Action action;

		public ActionClickListener(Action a)
		{
			this.action = a;
		}

		public void OnClick (View v)
		{
			action ();
		}
	}

	public static class BitmapHelpers
	{
		public static Bitmap LoadAndResizeBitmap(this string fileName, int width, int height)
		{
			// The first pass reads only the image size without allocating pixels, so a sample size
			// can be picked before the real decode.
			var options = new BitmapFactory.Options { InJustDecodeBounds = true };
			BitmapFactory.DecodeFile (fileName, options);

			int outHeight = options.OutHeight;
			int outWidth = options.OutWidth;
			int inSampleSize = 1;

			if (outHeight > height || outWidth > width) {
				// The factor comes from the shorter source side: a 4000x3000 file asked for
				// 200x200 gives 3000/200 = 15, which the decoder may round down to a power of two.
				// ThumbnailUtils then center-crops to the exact size.
				inSampleSize = outWidth > outHeight ? outHeight / height : outWidth / width;
			}

			options.InSampleSize = inSampleSize;
			options.InJustDecodeBounds = false;
			Bitmap resizedBitmap = BitmapFactory.DecodeFile (fileName, options);
			resizedBitmap = Android.Media.ThumbnailUtils.ExtractThumbnail (resizedBitmap, width, height);
			return resizedBitmap;
		}
	}

	public static class AndroidUtilities
	{
		public static ImageButton BuildImageButton(this ImageButton button, int resourceId, Color focusColor, 
			Color normalColor)
		{
			button.SetBackgroundColor (Color.Transparent);
			button.SetScaleType (ImageView.ScaleType.FitCenter);

			var states = new StateListDrawable();
			var checkedDrawable = button.Resources.GetDrawable (resourceId);
			checkedDrawable.SetColorFilter(focusColor, PorterDuff.Mode.SrcAtop);
			// The unpressed copy is mutated so its color filter does not also change the pressed
			// drawable, which shares the same constant state.
			var uncheckedDrawable = checkedDrawable.GetConstantState ().NewDrawable ().Mutate ();
			uncheckedDrawable.SetColorFilter (normalColor, PorterDuff.Mode.SrcAtop);

			// The pressed state goes first because the empty state set matches any state and so
			// must come last as the fallback.
			states.AddState (new int[]{ Android.Resource.Attribute.StatePressed }, checkedDrawable);
			states.AddState (new int[]{}, uncheckedDrawable);
			button.SetImageDrawable (states);

			return button;
		}

		public static int DipToPixels(Context context, float dipValue) {
			DisplayMetrics metrics = context.Resources.DisplayMetrics;
			// For example, 16 dip at density 2.0 gives 32 pixels; the cast drops any fraction.
			return (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, dipValue, metrics);
		}

		public static void InvokeWhenMapReady(Action<GoogleMap> action, MapFragment mapFragment)
		{
			// The action gets the map once GetMapAsync reports it ready; with a null fragment
			// nothing is requested and the action never runs.
			var readySignaler = new MyOnMapReady ();
			readySignaler.MapReady += (s, e) => action(readySignaler.Map);
			if (mapFragment != null) {
				mapFragment.GetMapAsync (readySignaler);
			}
		}

		public static void SetRefresherColors(this SwipeRefreshLayout refresher)
		{
			refresher.SetColorSchemeColors (Constants.HotspotOrange.AndroidColor.ToArgb (),
				Constants.HappyHourPurple.AndroidColor.ToArgb (),
				Constants.DealBlue.AndroidColor.ToArgb (),
				Constants.DealGreen.AndroidColor.ToArgb ());
		}

		static void AddSpan(SpannableString s, TextAttribute attribute, Java.Lang.Object span)
		{
			// Exclusive-exclusive spans do not grow to cover text inserted at their edges.
			s.SetSpan (span, attribute.StartIndex, attribute.EndIndex, SpanTypes.ExclusiveExclusive);
		}

		/// <summary>
		/// Each attribute adds a color span and a bold or normal style span over its own range,
		/// plus a strikethrough span when set; overlapping ranges stack their spans.
		/// </summary>
		public static SpannableString GetFormattedText(this AttributedText t)
		{
			var result = new SpannableString (t.Text);
			foreach (var att in t.Attributes) {
				AddSpan (result, att, new ForegroundColorSpan(att.TextColor.AndroidColor));
				if (att.IsBold)
					AddSpan (result, att, new StyleSpan (TypefaceStyle.Bold));
				else
					AddSpan (result, att, new StyleSpan (TypefaceStyle.Normal));
				if (att.IsStrikeThrough)
					AddSpan (result, att, new StrikethroughSpan ());
			}
			return result;
		}

		public static void ConfigureEditText(EditText edit, TextView label, LinearLayout layout, LineEditView model)
		{
			// A hidden model collapses the whole row and disables the field, so it takes no space
			// and accepts no input.
			layout.Visibility = model.IsVisible ? ViewStates.Visible : ViewStates.Gone;
			edit.Hint = model.TextHint;
			edit.Text = model.StartingText;
			edit.Enabled = model.IsVisible;
			if (label != null) {
				label.Enabled = model.IsVisible;
				label.Text = model.Label;
			}

			// Each text type sets one input-type flag; any other type leaves the value as Null.
			Android.Text.InputTypes type = Android.Text.InputTypes.Null;
			switch (model.InputType) {
			case LineEditView.TextType.NoAutoComplete:
				type = Android.Text.InputTypes.TextFlagNoSuggestions;
				break;
			case LineEditView.TextType.Email:
				type = Android.Text.InputTypes.TextVariationWebEmailAddress;
						break;
					case LineEditView.TextType.Phone:
				type = Android.Text.InputTypes.ClassPhone;
						break;
					}
			edit.InputType = type;
		}

		public static StateListDrawable BuildSwitchThumb()
		{
			var c1 = Constants.HotspotOrange.AndroidColor;
			var c2 = Constants.MiddleGray.AndroidColor;
			var c3 = Android.Graphics.Color.Gray;
			var s = new StateListDrawable ();
			// States are checked in order, so a checked switch shows orange even when disabled, a
			// disabled unchecked one is gray, and the empty set catches every other state.
			s.AddState (new[]{ Android.Resource.Attribute.StateChecked }, new ColorDrawable (c1));
			s.AddState (new[]{ -Android.Resource.Attribute.StateEnabled }, new ColorDrawable (c3));
			s.AddState (new int[]{ }, new ColorDrawable (c2));
			return s;
		}

		/// Method which crops, scales and rotates an image. Code uses up quite a bit of memory, so
		/// beware if using with a lot of images.
		public static void CropAndRotateImage(Java.IO.File input, Java.IO.File output)
		{
			var exifInterface = new Android.Media.ExifInterface (input.AbsolutePath);
			// EXIF orientation defaults to normal when absent; values other than the four listed,
			// such as mirrored ones, leave the rotation at 0.
			var orientation = exifInterface.GetAttributeInt ("Orientation", 1);
			int rotate = 0;
			switch (orientation) {
			case (int)Android.Media.Orientation.Normal:
				rotate = 0;
				break;
			case (int)Android.Media.Orientation.Rotate90: 
				rotate = 90; 
				break;
			case (int)Android.Media.Orientation.Rotate180:
				rotate = 180; 
				break;
			case (int)Android.Media.Orientation.Rotate270:
				rotate = 270;
				break;
			}

			var optionsOne = new BitmapFactory.Options { InJustDecodeBounds = true };
			BitmapFactory.DecodeFile(input.AbsolutePath, optionsOne);
			int srcWidth = optionsOne.OutHeight;
			int srcHeight = optionsOne.OutWidth;

			int dstWidth = 800;
			// Side of the output square: 800, capped by the smaller source side, so a 4000x3000
			// photo gives 800 and a 600x500 one gives 500.
			int dstHeight = System.Math.Min(dstWidth, System.Math.Min(srcWidth, srcHeight));
			Matrix matrix = new Matrix();
			matrix.PostRotate(rotate);
			optionsOne.InSampleSize = 1;
			optionsOne.InJustDecodeBounds = false;

			// Decoded at full size; the rotated copy made next is a second full-size bitmap, which
			// is the memory cost noted above.
			Bitmap scaledBitmap = BitmapFactory.DecodeFile(input.AbsolutePath, optionsOne);
			Bitmap croppedBitmap = Bitmap.CreateBitmap(scaledBitmap, 0, 0, 
				scaledBitmap.Width, scaledBitmap.Height, matrix, true);

			// Center-crops and scales the rotated image to a dstHeight square, which is then
			// written as JPEG at quality 80.
			Bitmap resizedBitmap = Android.Media.ThumbnailUtils.ExtractThumbnail (croppedBitmap, dstHeight, dstHeight);  
			var stream = new System.IO.FileStream (output.AbsolutePath, System.IO.FileMode.Create);
			resizedBitmap.Compress (Bitmap.CompressFormat.Jpeg, 80, stream);
			stream.Close ();

			// All three bitmaps are recycled only after the JPEG is written, freeing their pixel
			// memory without waiting for collection.
			scaledBitmap.Recycle ();
			croppedBitmap.Recycle ();
			resizedBitmap.Recycle ();

		}
}
}
