/*
 * Lets callers block and later unblock a named queue context.
 */
namespace Galmeria.Phoenix.BusinessLogic.ActionQueue {
    public interface IActionQueueBlockingController {
        void BlockContext(string context, bool waitForQueueIdle = true);
        void UnblockContext(string context);
    }
}
