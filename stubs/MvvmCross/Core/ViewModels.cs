// Stand-in for MvvmCross 5 (not served by any registry here): view models, navigation requests,
// presentation hints, commands, the application and its start, with only the members this repo calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxViewModel
    {
        void Start();
    }

    public class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            RaisePropertyChanged(((MemberExpression)body).Member.Name);
        }

        /// <summary>
        /// PropertyChanged is raised at once on the calling thread here, while the MvvmCross class
        /// can pass it to the UI thread first.
        /// </summary>
        public virtual void RaisePropertyChanged([CallerMemberName] string whichProperty = "")
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty));

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }

    public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
    {
        protected IMvxViewDispatcher ViewDispatcher => Mvx.Resolve<IMvxViewDispatcher>();

        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null) where TViewModel : IMvxViewModel
            => ShowViewModel(typeof(TViewModel), parameterValuesObject);

        protected bool ShowViewModel(Type viewModelType, object parameterValuesObject = null)
            => ViewDispatcher.ShowViewModel(new MvxViewModelRequest(viewModelType, MvxViewModelRequest.ToParameters(parameterValuesObject)));

        protected bool ChangePresentation(MvxPresentationHint hint) => ViewDispatcher.ChangePresentation(hint);
    }

    public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
    {
        public virtual void Start() { }
        public virtual void Prepare() { }
        public virtual Task Initialize() => Task.CompletedTask;

        protected bool Close(IMvxViewModel viewModel) => ChangePresentation(new MvxClosePresentationHint(viewModel));
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType, IDictionary<string, string> parameterValues = null)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterValues ?? new Dictionary<string, string>();
        }

        public Type ViewModelType { get; set; }
        public IDictionary<string, string> ParameterValues { get; set; }

        /// <summary>Each public readable property of the object becomes a parameter, as text.</summary>
        public static IDictionary<string, string> ToParameters(object parameterValuesObject)
        {
            var result = new Dictionary<string, string>();
            if (parameterValuesObject == null)
                return result;
            if (parameterValuesObject is IDictionary<string, string> dictionary)
                return new Dictionary<string, string>(dictionary);
            foreach (var property in parameterValuesObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                var value = property.GetValue(parameterValuesObject);
                result[property.Name] = value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            return result;
        }
    }

    public abstract class MvxPresentationHint { }

    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose) => ViewModelToClose = viewModelToClose;
        public IMvxViewModel ViewModelToClose { get; }
    }

    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request);
    }

    /// <summary>Builds the view model through the container, fills Init(...) by parameter name, then
    /// runs Start, Prepare and Initialize.</summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request)
        {
            var viewModel = (IMvxViewModel)Mvx.IocConstruct(request.ViewModelType);
            CallInit(viewModel, request.ParameterValues ?? new Dictionary<string, string>());
            viewModel.Start();
            if (viewModel is MvxViewModel mvxViewModel)
            {
                mvxViewModel.Prepare();
                mvxViewModel.Initialize();
            }
            return viewModel;
        }

        /// <summary>
        /// Each Init parameter is filled only from the text value of the same name, converted as a
        /// simple value, whereas MvvmCross can also build a single class-typed Init parameter from
        /// the values by property name.
        /// </summary>
        private static void CallInit(IMvxViewModel viewModel, IDictionary<string, string> parameters)
        {
            foreach (var init in viewModel.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == "Init"))
            {
                var arguments = init.GetParameters().Select(p => ReadArgument(p, parameters)).ToArray();
                var result = init.Invoke(viewModel, arguments);
                (result as Task)?.Wait();
            }
        }

        private static object ReadArgument(ParameterInfo parameter, IDictionary<string, string> parameters)
        {
            var type = Nullable.GetUnderlyingType(parameter.ParameterType) ?? parameter.ParameterType;
            if (!parameters.TryGetValue(parameter.Name, out var text) || text == null)
                return parameter.HasDefaultValue ? parameter.DefaultValue : (parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null);
            if (type == typeof(string))
                return text;
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize() { }

        protected IEnumerable<Type> CreatableTypes() => CreatableTypes(GetType().GetTypeInfo().Assembly);

        protected IEnumerable<Type> CreatableTypes(Assembly assembly) => assembly.CreatableTypes();

        protected void RegisterAppStart(IMvxAppStart appStart) => Mvx.RegisterSingleton(appStart);
    }

    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
    }

    public class MvxCommand : IMvxCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();
        public void Execute(object parameter) { if (CanExecute(parameter)) _execute(); }
        public void Execute() => Execute(null);
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class MvxAsyncCommand : IMvxCommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();
        /// <summary>
        /// CanExecute never turns false while a run is in progress, so overlapping runs can start,
        /// whereas MvvmCross's MvxAsyncCommand by default refuses a second run until the first
        /// ends.
        /// </summary>
        public async void Execute(object parameter) { if (CanExecute(parameter)) await ExecuteAsync(); }
        public void Execute() => Execute(null);
        public Task ExecuteAsync(object parameter = null) => _execute();
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class MvxAsyncCommand<T> : IMvxCommand
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute((T)parameter);
        public async void Execute(object parameter) { if (CanExecute(parameter)) await _execute((T)parameter); }
        public void Execute() => Execute(default(T));
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}

namespace MvvmCross.Core.Navigation
{
    internal static class NamespaceMarker { }
}

namespace MvvmCross.Core.ViewModels
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class MvxNavigationAttribute : Attribute
    {
        public MvxNavigationAttribute(Type viewModelOrFacade, string uriRegex)
        {
            ViewModelOrFacade = viewModelOrFacade;
            UriRegex = uriRegex;
        }

        public Type ViewModelOrFacade { get; }
        public string UriRegex { get; }
    }
}

namespace MvvmCross.Core.Views
{
    using MvvmCross.Core.ViewModels;

    public interface IMvxView
    {
        object DataContext { get; set; }
        IMvxViewModel ViewModel { get; set; }
    }

    public interface IMvxViewPresenter
    {
        void Show(MvxViewModelRequest request);
        void ChangePresentation(MvxPresentationHint hint);
        void Close(IMvxViewModel viewModel);
    }

    public interface IMvxViewDispatcher
    {
        bool ShowViewModel(MvxViewModelRequest request);
        bool ChangePresentation(MvxPresentationHint hint);
        bool RequestMainThreadAction(Action action);
    }

    /// <summary>Hands requests and hints to the presenter on the main thread that the platform gives.</summary>
    public class MvxViewDispatcher : IMvxViewDispatcher
    {
        private readonly IMvxViewPresenter _presenter;
        private readonly Action<Action> _runOnMainThread;

        public MvxViewDispatcher(IMvxViewPresenter presenter, Action<Action> runOnMainThread = null)
        {
            _presenter = presenter;
            // With no runner given, actions run inline on the calling thread, whereas the
            // MvvmCross platform dispatchers post them to the UI thread.
            _runOnMainThread = runOnMainThread ?? (a => a());
        }

        public bool ShowViewModel(MvxViewModelRequest request) => RequestMainThreadAction(() => _presenter.Show(request));
        public bool ChangePresentation(MvxPresentationHint hint) => RequestMainThreadAction(() => _presenter.ChangePresentation(hint));

        public bool RequestMainThreadAction(Action action)
        {
            _runOnMainThread(action);
            return true;
        }
    }
}
