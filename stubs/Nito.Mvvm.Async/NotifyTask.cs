// Stand-in for Nito.Mvvm.Async's NotifyTask (package not served): watches a task and raises PropertyChanged when it ends.
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Nito.Mvvm
{
    public sealed class NotifyTask : INotifyPropertyChanged
    {
        private NotifyTask(Task task)
        {
            Task = task;
            TaskCompleted = task.IsCompleted ? Task.CompletedTask : _WatchAsync(task);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The task being watched.</summary>
        public Task Task { get; }

        /// <summary>Completes when <see cref="Task" /> ends, without ever faulting.</summary>
        public Task TaskCompleted { get; }

        public bool IsCompleted => Task.IsCompleted;
        public bool IsNotCompleted => !Task.IsCompleted;
        public bool IsFaulted => Task.IsFaulted;
        public string ErrorMessage => Task.Exception?.InnerException?.Message;

        public static NotifyTask Create(Task task) => new NotifyTask(task);

        public static NotifyTask Create(Func<Task> asyncAction) => new NotifyTask(asyncAction());

        private async Task _WatchAsync(Task task)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch
            {
                // Faults are exposed through IsFaulted and ErrorMessage.
            }

            foreach (var name in new[] { nameof(IsCompleted), nameof(IsNotCompleted), nameof(IsFaulted), nameof(ErrorMessage) })
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
