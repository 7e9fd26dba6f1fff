/*
 * Declares a delegate type named Task that takes no parameters and returns void.
 */
namespace SynoNix
{
	public delegate void Task();
}
