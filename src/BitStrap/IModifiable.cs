/*
 * Declares a contract with one method that updates modified values.
 */
namespace BitStrap
{
	public interface IModifiable
	{
		void UpdateModifiedValues();
	}
}
