/*
 * Empty base class whose constructor takes no arguments and does nothing.
 */
namespace TorradorSessionMaker {
    public class BaseViewModel {
        public BaseViewModel() {

        }
    }
}
