namespace BelneLia.ASWXL {
  using System;
  using System.Windows.Input;

  /// <summary>
  /// Command that runs the action it was made with while its predicate allows; WPF asks the
  /// predicate again whenever CommandManager suggests a requery.
  /// </summary>
  public class RelayCommand : ICommand {
    private readonly Action<object> _execute;
    private readonly Predicate<object> _canExecute;

    public RelayCommand(Action<object> execute, Predicate<object> canExecute) {
      _execute = execute;
      _canExecute = canExecute;
    }

    public bool CanExecute(object parameter) {
      return _canExecute(parameter);
    }

    public void Execute(object parameter) {
      _execute(parameter);
    }

    public event EventHandler CanExecuteChanged {
      add {
        CommandManager.RequerySuggested += value;
      }
      remove {
        CommandManager.RequerySuggested -= value;
      }
    }
  }
}
