using System;

namespace Symbian.Net
{
	/// <summary>
	/// A request run to completion on the calling thread: IssueRequest starts it on an active
	/// object, and Run gets its completion code.
	/// </summary>
	internal abstract class ActiveIOTask
	{
		protected abstract void IssueRequest(CActive activeObject);

		protected abstract object Run(Error status);

		protected abstract void DoCancel();

		/// <summary>
		/// Issues the request, waits until it completes and returns what Run makes of it.
		/// </summary>
		public unsafe object Invoke()
		{
			ActiveScheduler.EnsureThreadHasScheduler();
			using (CActive activeObject = new CActive())
			{
				IssueRequest(activeObject);
				if (activeObject.IsActive)
					User.WaitForRequest(ref *activeObject.StatusPointer);
				return Run((Error)activeObject.StatusPointer->Int);
			}
		}
	}
}
