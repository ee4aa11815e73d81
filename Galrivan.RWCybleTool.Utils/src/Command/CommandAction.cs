/*
 * A single command action, TestMode, which is also the zero default.
 */
namespace Galrivan.RWCybleTool.Utils.Command
{
	public enum CommandAction : int
	{
		TestMode = 0
	}
}
