using System;
using System.Drawing;
using Symbian.Windowing.Bmp;

namespace Symbian.Windowing.Bmp
{
	/// <summary>
    /// Decoding Image Task (from stream)
    /// </summary>
    internal class ImageStreamDecoderTask : Net.ActiveIOTask {
		#region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Symbian.Windowing.Bmp.ImageStreamDecoderTask"/> class.
        /// </summary>
        /// <param name='data'>
        /// Data.
        /// </param>
        public ImageStreamDecoderTask(byte[] data)  {
          this.data = data;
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
            // Create the new bitmap
            decodedBitmap = new CFbsBitmap();

            // An empty buffer is rejected before any decoder is created; the bitmap allocated
            // above is left uncreated.
            if (this.data.Length == 0) {
                throw new ArgumentException();
            }

			unsafe {
				// The decoder reads the descriptor and the bytes until the decode completes, so
				// both are kept on the pinned object heap, where the collector never moves them.
				byte[] pinnedData = GC.AllocateUninitializedArray<byte>(this.data.Length, true);
				this.data.CopyTo(pinnedData, 0);
				this.data = pinnedData;
				fixed (byte* dataPtr = this.data) {
					sourceData[0] = new TDesC8(dataPtr, this.data.Length);
				}
			}
			
			// Passed by ref so the decoder reads the descriptor stored in this field.
			imageDecoder = CImageDecoder.CreateFromData(ref this.sourceData[0]);
			
			{
                var fi = imageDecoder.FrameInfo(0);
                decodedBitmap.Create(fi.OverallSizeInPixels, fi.DisplayMode);

                // Only frames that report possible transparency get a mask, which is 8-bit grey at
                // frame size; otherwise Mask stays null.
                if ((fi.Flags & TFrameInfoFlags.ETransparencyPossible) == TFrameInfoFlags.ETransparencyPossible) {
                    mask = new CFbsBitmap();
                    mask.Create(fi.OverallSizeInPixels, TDisplayMode.EGray256);
                }

                // Decode the image
                imageDecoder.Convert(activeObject.StatusPointer, decodedBitmap, mask, 0);

				// SetActive must follow Convert so the decode completion is routed to Run.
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
            // The decoder is released before the status check, so it is freed on failure too.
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
        /// The raw data.
        /// </summary>
        private byte[] data;
 
        /// <summary>
        /// The source raw data's descriptor, on the pinned object heap.
        /// </summary>
        private TDesC8[] sourceData = GC.AllocateArray<TDesC8>(1, true);
        
		#endregion
    }
}
