// Stand-in for MvvmCross 4.x's Android parts (not served here): the setup, the splash screen, the
// fragments presenter, the binding of layouts to view models, and the support-library views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Shared.Presenter;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;

namespace MvvmCross.Platform.Droid.Platform
{
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }

    public class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        public Activity Activity => Activity.Top;
    }
}

namespace MvvmCross.Droid.Views
{
    public interface IMvxView
    {
        object DataContext { get; set; }
    }

    /// <summary>
    /// Runs the app's Setup once, then its app start.
    /// </summary>
    public abstract class MvxSplashScreenActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            if (!Mvx.CanResolve<IMvxAppStart>())
            {
                var setupType = GetType().Assembly.GetTypes().Single(t => typeof(MvvmCross.Droid.Platform.MvxAndroidSetup).IsAssignableFrom(t));
                ((MvvmCross.Droid.Platform.MvxAndroidSetup)Activator.CreateInstance(setupType, ApplicationContext)).Initialize();
            }

            Finish();
            Mvx.Resolve<IMvxAppStart>().Start();
        }
    }
}

namespace MvvmCross.Droid.Platform
{
    public abstract class MvxAndroidSetup
    {
        protected MvxAndroidSetup(Context applicationContext)
        {
            ApplicationContext = applicationContext;
        }

        public Context ApplicationContext { get; private set; }

        public void Initialize()
        {
            Resources.Register(GetType().Assembly);
            Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new MvxAndroidCurrentTopActivity());
            Mvx.RegisterSingleton(CreateViewPresenter());
            CreateApp().Initialize();
            InitializeLastChance();
        }

        protected abstract IMvxApplication CreateApp();

        protected virtual void InitializeLastChance()
        {
        }

        protected virtual IMvxViewPresenter CreateViewPresenter() => new MvxFragmentsPresenter(GetType().Assembly);
    }
}

namespace MvvmCross.Droid.Shared.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxFragmentAttribute : Attribute
    {
        public MvxFragmentAttribute(Type parentActivityViewModelType, int fragmentContentId, bool addToBackStack = false)
        {
            ParentActivityViewModelType = parentActivityViewModelType;
            FragmentContentId = fragmentContentId;
        }

        public Type ParentActivityViewModelType { get; private set; }

        public int FragmentContentId { get; private set; }
    }
}

namespace MvvmCross.Droid.Shared.Presenter
{
    /// <summary>
    /// Shows each view model in the app's view for it: an activity is started; a fragment goes into
    /// its MvxFragment host's frame, after the host's view model is shown when it isn't in front.
    /// A view model with no view of its own, or shown only as a page, is recorded and no more.
    /// </summary>
    public class MvxFragmentsPresenter : IMvxViewPresenter
    {
        private readonly Type[] _viewTypes;

        public MvxFragmentsPresenter(Assembly viewAssembly)
        {
            _viewTypes = viewAssembly.GetTypes().Where(t => typeof(MvvmCross.Droid.Views.IMvxView).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters).ToArray();
        }

        /// <summary>
        /// The view models shown and not closed, in order.
        /// </summary>
        public List<IMvxViewModel> Shown { get; } = new List<IMvxViewModel>();

        public void Show(IMvxViewModel viewModel)
        {
            lock (Shown)
                Shown.Add(viewModel);

            var viewType = _viewTypes.FirstOrDefault(t => ViewModelTypeOf(t) == viewModel.GetType());
            var attribute = viewType?.GetCustomAttribute<MvxFragmentAttribute>();
            if (viewType == null || !typeof(Activity).IsAssignableFrom(viewType) && attribute == null)
                return;

            var view = (MvvmCross.Droid.Views.IMvxView)Activator.CreateInstance(viewType);
            view.DataContext = viewModel;

            if (view is Activity activity)
            {
                activity.Create();
                return;
            }

            if ((Activity.Top as MvvmCross.Droid.Views.IMvxView)?.DataContext?.GetType() != attribute.ParentActivityViewModelType)
                Show(MvxViewModelLoader.LoadViewModel(attribute.ParentActivityViewModelType));

            var frame = Activity.Top.FindViewById<ViewGroup>(attribute.FragmentContentId);
            frame.RemoveAllViews();
            frame.AddView(((Fragment)view).Create(Activity.Top, frame));
            ((FragmentActivity)Activity.Top).SupportFragmentManager.Fragments.Add((Fragment)view);
        }

        public void Close(IMvxViewModel viewModel)
        {
            lock (Shown)
                Shown.Remove(viewModel);

            if ((Activity.Top as MvvmCross.Droid.Views.IMvxView)?.DataContext == viewModel)
                Activity.Top.Finish();
        }

        private static Type ViewModelTypeOf(Type viewType)
        {
            for (var type = viewType; type != null; type = type.BaseType)
                if (type.IsGenericType && type.GetGenericArguments().Length == 1 && typeof(IMvxViewModel).IsAssignableFrom(type.GetGenericArguments()[0]))
                    return type.GetGenericArguments()[0];
            return null;
        }
    }
}

namespace MvvmCross.Droid.Support.V4
{
    public interface IMvxFragmentView : MvvmCross.Droid.Views.IMvxView
    {
        Activity Activity { get; }
    }

    public class MvxFragment<TViewModel> : Fragment, IMvxFragmentView where TViewModel : class, IMvxViewModel
    {
        public object DataContext { get; set; }

        public TViewModel ViewModel
        {
            get { return (TViewModel)DataContext; }
            set { DataContext = value; }
        }
    }

    /// <summary>
    /// A page for each FragmentInfo: its fragment, bound to its view model.
    /// </summary>
    public class MvxCachingFragmentStatePagerAdapter : PagerAdapter
    {
        private readonly Context _context;
        private readonly FragmentManager _fragmentManager;

        public MvxCachingFragmentStatePagerAdapter(Context context, FragmentManager fragmentManager, List<FragmentInfo> fragments)
        {
            _context = context;
            _fragmentManager = fragmentManager;
            Fragments = fragments;
        }

        public List<FragmentInfo> Fragments { get; private set; }

        public override int Count => Fragments.Count;

        public override string GetPageTitle(int position) => Fragments[position].Title;

        public override object InstantiateItem(ViewGroup container, int position)
        {
            var fragment = (Fragment)Activator.CreateInstance(Fragments[position].FragmentType);
            ((IMvxFragmentView)fragment).DataContext = Fragments[position].ViewModel;
            container.AddView(fragment.Create((Activity)_context, container));
            _fragmentManager.Fragments.Add(fragment);
            return fragment;
        }

        public class FragmentInfo
        {
            public FragmentInfo(string title, Type fragmentType, object viewModel)
            {
                Title = title;
                FragmentType = fragmentType;
                ViewModel = viewModel;
            }

            public string Title { get; private set; }

            public Type FragmentType { get; private set; }

            public object ViewModel { get; private set; }
        }
    }
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    public class MvxCachingFragmentCompatActivity : AppCompatActivity, MvvmCross.Droid.Views.IMvxView
    {
        public object DataContext { get; set; }
    }

    public class MvxCachingFragmentCompatActivity<TViewModel> : MvxCachingFragmentCompatActivity where TViewModel : class, IMvxViewModel
    {
        public TViewModel ViewModel
        {
            get { return (TViewModel)DataContext; }
            set { DataContext = value; }
        }
    }
}

namespace MvvmCross.Droid.Support.V7.RecyclerView
{
    public class MvxRecyclerView : Android.Support.V7.Widget.RecyclerView
    {
        private readonly ItemsAdapter _adapter;

        public MvxRecyclerView(Context context) : base(context)
        {
            _adapter = new ItemsAdapter(this);
        }

        public IEnumerable ItemsSource { get; set; }

        public override Adapter GetAdapter() => _adapter;

        private class ItemsAdapter : Adapter
        {
            private readonly MvxRecyclerView _recyclerView;

            public ItemsAdapter(MvxRecyclerView recyclerView)
            {
                _recyclerView = recyclerView;
            }

            public override int ItemCount => _recyclerView.ItemsSource?.Cast<object>().Count() ?? 0;
        }
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public static class MvxBindingContextOwnerExtensions
    {
        /// <summary>
        /// Inflates the layout and binds each view's MvxBind ("Target Source; ...") to the
        /// fragment's view model: the view follows the source, a text edit goes back to it, and
        /// Click runs the command.
        /// </summary>
        public static View BindingInflate(this IMvxFragmentView owner, int resourceId, ViewGroup viewGroup)
        {
            var view = owner.Activity.LayoutInflater.Inflate(resourceId, viewGroup);
            foreach (var bound in view.Views.Where(v => v.Binding != null))
                foreach (var clause in bound.Binding.Split(';'))
                {
                    var parts = clause.Trim().Split(' ');
                    Bind(bound, parts[0], owner.DataContext, parts[1]);
                }
            return view;
        }

        public static void Execute(this ICommand command)
        {
            command.Execute(null);
        }

        private static void Bind(View view, string target, object source, string path)
        {
            var sourceProperty = source.GetType().GetProperty(path);
            if (target == "Click")
            {
                view.Click += (sender, e) => ((ICommand)sourceProperty.GetValue(source)).Execute(null);
                return;
            }

            var targetProperty = view.GetType().GetProperty(target);
            Action update = () => targetProperty.SetValue(view, sourceProperty.GetValue(source));
            update();
            ((INotifyPropertyChanged)source).PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == path)
                    update();
            };
            if (view is TextView textView && target == "Text")
                textView.TextChanged += (sender, e) => sourceProperty.SetValue(source, textView.Text);
        }
    }
}
