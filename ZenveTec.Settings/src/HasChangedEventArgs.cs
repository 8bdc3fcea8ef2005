using System;

namespace ZenveTec.Settings
{
	/// <summary>
	/// An object with data for the OnHasChanged event
	/// </summary>
	public class HasChangedEventArgs : EventArgs
	{
		public readonly string ObjectType;
		public readonly string Property;

		/// <summary>
		/// Holds the two strings handed to OnHasChanged handlers.
		/// </summary>
		public HasChangedEventArgs(string objectType, string property)
		{
			ObjectType = objectType;
			Property = property;
		}
	}
}
