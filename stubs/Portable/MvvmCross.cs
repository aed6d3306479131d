// Stand-in for MvvmCross 4.x (not served here): the IoC container, view models, navigation,
// commands, the application and its start, and the value converter base, with only the members
// that the project calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;

namespace MvvmCross.Platform
{
    public static class Mvx
    {
        public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
        {
            MvxSimpleIoCContainer.Instance.RegisterSingleton(typeof(TInterface), () => instance);
        }

        public static void LazyConstructAndRegisterSingleton<TInterface, TType>() where TType : class, TInterface
        {
            MvxSimpleIoCContainer.Instance.RegisterSingleton(typeof(TInterface), () => IocConstruct(typeof(TType)));
        }

        public static bool CanResolve<T>() where T : class
        {
            return MvxSimpleIoCContainer.Instance.CanResolve(typeof(T));
        }

        public static T Resolve<T>() where T : class
        {
            return (T)MvxSimpleIoCContainer.Instance.Resolve(typeof(T));
        }

        public static object IocConstruct(Type type)
        {
            return MvxSimpleIoCContainer.Instance.IocConstruct(type);
        }
    }

    public class MvxSimpleIoCContainer
    {
        private readonly Dictionary<Type, Lazy<object>> _singletons = new Dictionary<Type, Lazy<object>>();

        public static MvxSimpleIoCContainer Instance { get; private set; } = new MvxSimpleIoCContainer();

        /// <summary>
        /// Starts a new, empty container, as MvvmCross's own tests do.
        /// </summary>
        public static void Initialize()
        {
            Instance = new MvxSimpleIoCContainer();
        }

        public void RegisterSingleton(Type type, Func<object> factory)
        {
            lock (_singletons)
                _singletons[type] = new Lazy<object>(factory);
        }

        public bool CanResolve(Type type)
        {
            lock (_singletons)
                return _singletons.ContainsKey(type);
        }

        public object Resolve(Type type)
        {
            Lazy<object> singleton;
            lock (_singletons)
                if (!_singletons.TryGetValue(type, out singleton))
                    throw new InvalidOperationException("Failed to resolve type " + type.FullName);
            return singleton.Value;
        }

        /// <summary>
        /// Builds the type through its widest constructor, resolving each parameter.
        /// </summary>
        public object IocConstruct(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }
}

namespace MvvmCross.Platform.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert((TFrom)value, targetType, parameter, culture);
        }

        protected abstract TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture);
    }
}

namespace MvvmCross.Platform.WeakSubscription
{
    public static class MvxWeakSubscriptionExtensionMethods
    {
        public static MvxNotifyPropertyChangedEventSubscription WeakSubscribe(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler)
        {
            return new MvxNotifyPropertyChangedEventSubscription(source, eventHandler);
        }
    }

    /// <summary>
    /// Holds the handler strongly until disposed.
    /// </summary>
    public sealed class MvxNotifyPropertyChangedEventSubscription : IDisposable
    {
        private readonly INotifyPropertyChanged _source;
        private readonly PropertyChangedEventHandler _handler;

        public MvxNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler)
        {
            _source = source;
            // Unlike this stub, MvvmCross's WeakSubscribe keeps only a weak reference to the
            // handler's target, so the subscription alone does not keep that target alive.
            _handler = (sender, e) => eventHandler(sender, e);
            _source.PropertyChanged += _handler;
        }

        public void Dispose()
        {
            _source.PropertyChanged -= _handler;
        }
    }
}

namespace MvvmCross.Core.Views
{
    /// <summary>
    /// Registered by the host: shows a view model that is already built and initialised.
    /// </summary>
    public interface IMvxViewPresenter
    {
        void Show(IMvxViewModel viewModel);

        void Close(IMvxViewModel viewModel);
    }
}

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxViewModel
    {
        void Start();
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
        public virtual void Initialize()
        {
        }

        protected void RegisterAppStart(IMvxAppStart appStart)
        {
            Mvx.RegisterSingleton(appStart);
        }
    }

    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            // Handlers run at once on the raising thread, where MvvmCross's base by default hands
            // the event to the main thread through its dispatcher.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));
        }
    }

    public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
    {
        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null) where TViewModel : IMvxViewModel
        {
            return ShowViewModel(typeof(TViewModel), parameterValuesObject);
        }

        protected bool ShowViewModel(Type viewModelType, object parameterValuesObject = null)
        {
            // MvvmCross hands its presenter a request naming the type and values, and the view
            // layer builds the view model; here the view model is built, initialised and started
            // before Show, and the result is always true.
            Mvx.Resolve<IMvxViewPresenter>().Show(MvxViewModelLoader.LoadViewModel(viewModelType, parameterValuesObject));
            return true;
        }
    }

    public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
    {
        public virtual void Start()
        {
        }

        protected bool Close(IMvxViewModel viewModel)
        {
            Mvx.Resolve<IMvxViewPresenter>().Close(viewModel);
            return true;
        }
    }

    public static class MvxViewModelLoader
    {
        /// <summary>
        /// Builds the view model through the container, hands the values of the anonymous object to
        /// its Init by parameter name (a missing one takes its default), then starts it.
        /// </summary>
        public static IMvxViewModel LoadViewModel(Type viewModelType, object parameterValuesObject = null)
        {
            var viewModel = (IMvxViewModel)Mvx.IocConstruct(viewModelType);
            var values = parameterValuesObject == null
                ? new Dictionary<string, object>()
                : parameterValuesObject.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(parameterValuesObject));
            var init = viewModelType.GetMethod("Init");
            if (init != null)
                init.Invoke(viewModel, init.GetParameters().Select(p => values.TryGetValue(p.Name, out var value) && value != null
                    ? System.Convert.ChangeType(value, p.ParameterType, CultureInfo.InvariantCulture)
                    : p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
            viewModel.Start();
            return viewModel;
        }
    }

    public class MvxCommand : ICommand
    {
        private readonly Action _execute;

        public MvxCommand(Action execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// Handlers added to CanExecuteChanged are dropped and CanExecute is always true, where
        /// MvvmCross's command also takes an optional canExecute function and raises
        /// CanExecuteChanged on request.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();
    }

    public class MvxCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public MvxCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute((T)parameter);
    }

    public class MvxAsyncCommand : MvxAsyncCommand<object>
    {
        public MvxAsyncCommand(Func<Task> execute) : base(parameter => execute())
        {
        }
    }

    public class MvxAsyncCommand<T> : ICommand
    {
        private readonly Func<T, Task> _execute;

        public MvxAsyncCommand(Func<T, Task> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public async void Execute(object parameter) => await ExecuteAsync(parameter);

        public Task ExecuteAsync(object parameter = null) => _execute((T)parameter);
    }
}
