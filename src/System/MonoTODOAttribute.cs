namespace System
{
	/// <summary>
	/// Marks a member whose behaviour is not complete yet.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	internal sealed class MonoTODOAttribute : Attribute
	{
		public MonoTODOAttribute(string comment)
		{
			Comment = comment;
		}

		public string Comment { get; }
	}
}
