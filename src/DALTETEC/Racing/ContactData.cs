/*
 * Holds one wheel contact's surface kind, which reads TARMAC until TypeOfSurface sets another
 * value.
 */
namespace DALTETEC.Racing
{
	/// <summary>
	/// What a wheel touches.
	/// </summary>
	public class ContactData
	{
		public enum SurfaceType
		{
			TARMAC = 0,
			GRASS = 1
		}

		protected SurfaceType typeOfSurface = SurfaceType.TARMAC;

		public SurfaceType TypeOfSurface
		{
			get { return typeOfSurface; }
			set { typeOfSurface = value; }
		}
	}
}
