/*
 * What a command module implements: Build and Run compiles the module, creates its ICommand class
 * and calls Run.
 */
namespace ESharperExt {
	public interface ICommand {
		void Run();
	}
}
