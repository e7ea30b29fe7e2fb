using System;
using System.Drawing;
using Symbian.Windowing.Bmp;

namespace Symbian.Windowing.Bmp
{
	/// <summary>
    /// Decoding Image Task (from file)
    /// </summary>
    internal class ImageFileDecoderTask : Net.ActiveIOTask {
		#region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Symbian.Windowing.Bmp.ImageFileDecoderTask"/> class.
        /// </summary>
        /// <param name='filename'>
        /// Filename.
        /// </param>
        public ImageFileDecoderTask(string filename)  {
          this.filename = filename;
        }
		#endregion

  		#region Overrides

        /// <summary>
        /// Issues the request.
        /// </summary>
        /// <param name='activeObject'>
        /// Active object.
        /// </param>
        protected override unsafe void IssueRequest(Net.CActive activeObject) {
            // Create the new bitmaps
            decodedBitmap = new CFbsBitmap();
			// The decoder is created before any bitmap size is known, because frame 0's info
			// supplies both the size and the display mode the target bitmap must use.
			imageDecoder = CImageDecoder.CreateFromFile(this.filename);
            
            {
                var fi = imageDecoder.FrameInfo(0);
                decodedBitmap.Create(fi.OverallSizeInPixels, fi.DisplayMode);

                // A mask is only allocated when the frame reports possible transparency; otherwise
                // Mask stays null and null is passed to Convert.
                if ((fi.Flags & TFrameInfoFlags.ETransparencyPossible) == TFrameInfoFlags.ETransparencyPossible) {
                    mask = new CFbsBitmap();
                    // The mask is always 8-bit grey at the full frame size, whatever the colour
                    // mode of the image.
                    mask.Create(fi.OverallSizeInPixels, TDisplayMode.EGray256);
                }

                // Decode the image
                imageDecoder.Convert(activeObject.StatusPointer, decodedBitmap, mask, 0);

				// SetActive must follow Convert so the completion of the asynchronous decode is
				// delivered to Run.
				activeObject.SetActive();
            }
        }

        /// <summary>
        /// Runs the specified status.
        /// </summary>
        /// <param name='status'>
        /// Status.
        /// </param>
        protected override object Run(Error status) {
            // The decoder is released once the decode completes; the bitmap and mask remain owned
            // by this task for the caller to take.
            imageDecoder.Dispose();
            if (status != Error.KErrNone) {
                // A failed decode releases the bitmap and mask and raises the mapped error.
                decodedBitmap.Dispose();
                if (mask != null) {
                    mask.Dispose();
                }
                Utilities.MapNativeErrorToManagedException((int)status);
            }
            return null;
        }

        /// <summary>
        /// Does the cancel.
        /// </summary>
        protected override void DoCancel() {
            throw new Exception("The method or operation is not implemented.");
        }

		#endregion

        #region Getters

        /// <summary>
        /// Gets the decoded bitmap.
        /// </summary>
        /// <value>
        /// The decoded bitmap.
        /// </value>
        public CFbsBitmap DecodedBitmap { get { return decodedBitmap; } }

        /// <summary>
        /// Gets the mask.
        /// </summary>
        /// <value>
        /// The mask.
        /// </value>
        public CFbsBitmap Mask { get { return mask; } }

        #endregion

        #region Member variables
        
		/// <summary>
        /// The image decoder.
        /// </summary>
		private CImageDecoder imageDecoder;

        /// <summary>
        /// The decoded bitmap.
        /// </summary>
        private CFbsBitmap decodedBitmap;
 
        /// <summary>
        /// The mask.
        /// </summary>
        private CFbsBitmap mask;
        
        /// <summary>
        /// The filename.
        /// </summary>
        private string filename;
     
		#endregion
    }
}
