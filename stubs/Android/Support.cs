// Stand-in for the Android support libraries (Design, V4, V7 AppCompat and RecyclerView): only the
// members that the Droid project calls. Dialogs and snackbars are recorded and can be pressed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context) : base(context)
        {
        }
    }

    public class TextInputEditText : EditText
    {
        public TextInputEditText(Context context) : base(context)
        {
        }
    }

    public class TabLayout : FrameLayout
    {
        public const int ModeScrollable = 0;

        public TabLayout(Context context) : base(context)
        {
        }

        public int TabMode { get; set; }

        public List<string> Tabs { get; } = new List<string>();

        public void SetupWithViewPager(ViewPager viewPager)
        {
            Tabs.Clear();
            for (var i = 0; i < viewPager.Adapter.Count; i++)
                Tabs.Add(viewPager.Adapter.GetPageTitle(i));
        }

        protected override string Details => " [" + string.Join(" | ", Tabs) + "]";
    }

    public class Snackbar
    {
        public const int LengthIndefinite = -2;
        public const int LengthLong = 0;

        private View _view;
        private Action<View> _action;

        /// <summary>
        /// Every snackbar shown, in order.
        /// </summary>
        public static List<Snackbar> Shown { get; } = new List<Snackbar>();

        public string Text { get; private set; }

        public int Duration { get; private set; }

        public string ActionText { get; private set; }

        public static Snackbar Make(View view, string text, int duration) => new Snackbar { _view = view, Text = text, Duration = duration };

        public Snackbar SetAction(string text, Action<View> clickHandler)
        {
            ActionText = text;
            _action = clickHandler;
            return this;
        }

        public void Show()
        {
            // Show only records the snackbar here, where the support library puts it on screen.
            lock (Shown)
                Shown.Add(this);
        }

        public void PerformAction() => _action(_view);
    }
}

namespace Android.Support.V4.App
{
    public class FragmentManager
    {
        public List<Fragment> Fragments { get; } = new List<Fragment>();
    }

    public class FragmentActivity : Activity
    {
        public FragmentManager SupportFragmentManager { get; } = new FragmentManager();
    }

    public class Fragment
    {
        public Activity Activity { get; private set; }

        public Android.Views.View View { get; private set; }

        public Menu Menu { get; private set; }

        public FragmentManager ChildFragmentManager { get; } = new FragmentManager();

        public bool HasOptionsMenu { get; set; }

        /// <summary>
        /// Attaches the fragment to the activity and makes its view and menu, as the fragment
        /// manager does.
        /// </summary>
        public Android.Views.View Create(Activity activity, ViewGroup container)
        {
            Activity = activity;
            View = OnCreateView(activity.LayoutInflater, container, null);
            if (HasOptionsMenu)
                OnCreateOptionsMenu(Menu = new Menu(), activity.MenuInflater);
            return View;
        }

        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState) => null;

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
    }
}

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter
    {
        public abstract int Count { get; }

        public abstract string GetPageTitle(int position);

        public abstract object InstantiateItem(ViewGroup container, int position);
    }

    /// <summary>
    /// Makes every page as soon as it is given its adapter.
    /// </summary>
    public class ViewPager : ViewGroup
    {
        private PagerAdapter _adapter;

        public ViewPager(Context context) : base(context)
        {
        }

        public PagerAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                _adapter = value;
                RemoveAllViews();
                // Every page is made at once here; ViewPager makes only the current page and its
                // offscreen neighbours.
                for (var i = 0; i < value.Count; i++)
                    value.InstantiateItem(this, i);
            }
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : FragmentActivity
    {
    }

    public class AlertDialog : Dialog
    {
        private readonly Dictionary<string, EventHandler<DialogClickEventArgs>> _buttons = new Dictionary<string, EventHandler<DialogClickEventArgs>>();
        private EventHandler<DialogClickEventArgs> _itemHandler;

        private AlertDialog(Context context) : base(context)
        {
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public IEnumerable<string> Buttons => _buttons.Keys;

        public List<string> Items { get; private set; }

        public ListView ListView { get; private set; }

        /// <summary>
        /// Presses the button with this text; the dialog then closes.
        /// </summary>
        public void Press(string buttonText)
        {
            // Each button passes 0 as Which here; the real dialog passes -1, -2 or -3 for
            // positive, negative or neutral.
            _buttons[buttonText]?.Invoke(this, new DialogClickEventArgs(0));
            Dismiss();
        }

        public void ChooseItem(int position) => _itemHandler(this, new DialogClickEventArgs(position));

        public class Builder
        {
            private readonly AlertDialog _dialog;

            public Builder(Context context, int themeResId)
            {
                // The theme is ignored here, unlike the support library, which styles the dialog
                // with it.
                _dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                _dialog.Title = title;
                return this;
            }

            public Builder SetMessage(ISpanned message)
            {
                _dialog.Message = message.ToString();
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(text, handler);

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(text, handler);

            /// <summary>
            /// The checked item is ignored in both overloads here; the real dialog shows it as
            /// checked.
            /// </summary>
            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) => SetItems(items, handler);

            public Builder SetSingleChoiceItems(IListAdapter adapter, int checkedItem, EventHandler<DialogClickEventArgs> handler) => SetItems(adapter.Texts, handler);

            /// <summary>
            /// Create returns the same dialog on every call here; the real builder makes a new one.
            /// </summary>
            public AlertDialog Create() => _dialog;

            private Builder SetButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog._buttons[text] = handler;
                return this;
            }

            private Builder SetItems(IEnumerable<string> items, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Items = items.ToList();
                _dialog._itemHandler = handler;
                _dialog.ListView = new ListView(Android.App.Application.Context);
                return this;
            }
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class RecyclerView : ViewGroup
    {
        /// <summary>
        /// How many items the stand-in's screen holds.
        /// </summary>
        private const int ScreenItems = 6;

        private readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener>();
        private LayoutManager _layoutManager;
        private int _visibleItems;

        public RecyclerView(Context context) : base(context)
        {
        }

        public bool HasFixedSize { get; set; }

        public override int ChildCount => _visibleItems;

        /// <summary>
        /// Gives null here unless a subclass overrides it; RecyclerView returns the adapter set on
        /// it.
        /// </summary>
        public virtual Adapter GetAdapter() => null;

        public int GetChildAdapterPosition(View child) => Children.IndexOf(child);

        /// <summary>
        /// Decorations are dropped here; RecyclerView applies their offsets to each item.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decoration)
        {
        }

        public void AddOnScrollListener(OnScrollListener listener) => _scrollListeners.Add(listener);

        public void SetLayoutManager(LayoutManager layout) => _layoutManager = layout;

        /// <summary>
        /// Scrolls so that this item is the first one on screen, telling the scroll listeners.
        /// </summary>
        public void ScrollToPosition(int position)
        {
            ((LinearLayoutManager)_layoutManager).FirstVisibleItemPosition = position;
            _visibleItems = Math.Min(ScreenItems, GetAdapter().ItemCount - position);
            foreach (var listener in _scrollListeners.ToList())
                listener.OnScrolled(this, 0, 1);
        }

        public abstract class Adapter
        {
            public abstract int ItemCount { get; }
        }

        public class State
        {
        }

        public abstract class LayoutManager
        {
        }

        public abstract class ItemDecoration
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
            {
            }
        }

        public abstract class OnScrollListener
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
            }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context)
        {
        }

        internal int FirstVisibleItemPosition { get; set; }

        /// <summary>
        /// Gives 0 before any scroll here, where the support library gives -1 (no position) if
        /// nothing is shown.
        /// </summary>
        public int FindFirstVisibleItemPosition() => FirstVisibleItemPosition;
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        /// <summary>
        /// The span count is ignored here; the support library lays items out in that many columns.
        /// </summary>
        public GridLayoutManager(Context context, int spanCount) : base(context)
        {
        }
    }
}
