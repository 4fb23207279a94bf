/*
 * Declares an empty helper class with only a parameterless constructor.
 */
namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
	public class ManagedHelper
	{
		public ManagedHelper()
		{
		}
	}
}
