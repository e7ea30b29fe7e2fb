namespace System.Drawing
{
    /// <summary>
    /// An abstract base class that encapsulates graphic brushes.
    /// </summary>
    /// <status>Unreviewed</status>
    public abstract class Brush : MarshalByRefObject, IDisposable
    {
		#region Internal
        /// <summary>
        /// Internal, so only this assembly can derive brushes; Dispose does nothing as there are no
        /// native resources here.
        /// </summary>
        internal Brush ()
        {
        }
		#endregion
		
		#region IDisposable Members
		
        /// <summary>
        /// See <see cref="MSDN:System.Drawing.Brush.Dispose"/>
        /// </summary>
        /// <since>?</since>
 		public void Dispose()
		{
		}
		
		#endregion
    }
}
