/*
 * Subscriber contract with a parameterless notice that the file name changed, so the new name must
 * be read elsewhere.
 */
namespace Veldalin.Vdc.Navisworks.Helpers {
    public interface IFileNameChanged : ISubscriber {
        void FileNameChanged();
    }
}
