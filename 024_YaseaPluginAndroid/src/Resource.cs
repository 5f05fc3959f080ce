/*
 * Nested resource Style class, with missing-documentation warnings suppressed.
 */
#pragma warning disable 1591

namespace YaseaPlugin.Android
{
	public partial class Resource
	{
		
		public partial class Style
		{
			
			/// <summary>
			/// Private, so outside code cannot create instances.
			/// </summary>
			private Style()
			{
			}
		}
	}
}
#pragma warning restore 1591
