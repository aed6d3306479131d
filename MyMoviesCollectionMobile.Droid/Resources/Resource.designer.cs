// The ids of the files under Resources/, as Android's resource tools number them; kept in step
// with those files by hand.
namespace MyMoviesCollectionMobile.Droid
{
    public partial class Resource
    {
        public partial class Color
        {
            public const int lblTextSelected = 0x7f020000;
        }

        public partial class Id
        {
            public const int action_search = 0x7f030000;
            public const int content_frame = 0x7f030001;
            public const int fragment_movies_category_recycler = 0x7f030002;
            public const int fragment_people_recycler = 0x7f030003;
            public const int fragment_register_emailEditText = 0x7f030004;
            public const int fragment_register_emailInputLayout = 0x7f030005;
            public const int fragment_register_nameEditText = 0x7f030006;
            public const int fragment_register_nameInputLayout = 0x7f030007;
            public const int fragment_register_passwordEditText = 0x7f030008;
            public const int fragment_register_passwordInputLayout = 0x7f030009;
            public const int pager = 0x7f03000a;
            public const int tabs = 0x7f03000b;
        }

        public partial class Layout
        {
            public const int activity_authentication = 0x7f040000;
            public const int activity_home = 0x7f040001;
            public const int dialog_progress = 0x7f040002;
            public const int fragment_movies = 0x7f040003;
            public const int fragment_movies_category = 0x7f040004;
            public const int fragment_people = 0x7f040005;
            public const int fragment_register = 0x7f040006;
        }

        public partial class Menu
        {
            public const int menu_fragment = 0x7f050000;
        }

        public partial class Style
        {
            public const int MyAlertDialogStyle = 0x7f060000;
        }
    }
}
