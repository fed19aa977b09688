/*
 * ICommand whose execution can also be awaited through ExecuteAsync.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace CrossPlatform.Command
{
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync(object parameter);
    }
}
