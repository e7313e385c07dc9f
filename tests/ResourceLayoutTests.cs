/*
 * Verifies that layouts and menus inflate and contain the ids the code looks up, driven line by
 * line by ResourceLayoutTests.txt. The test starts the launcher on a fresh device with one app. It
 * sends "layout" lines to CheckLayout and "menu" lines to CheckMenu on the main thread, and both
 * add to one shared problem list. It then stops the launcher and fails once, listing every
 * problem. CheckMenu pools the item ids of all the menus named on a line.
 */
using System.Reflection;
using Android.App;
using Android.Stub;
using Android.Views;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Designer = _Microsoft.Android.Resource.Designer.Resource;

namespace Com.TalmeRex.Launcher.WinX.Tests
{
    // Every layout and menu that the code uses inflates, and holds every id that the code looks up
    // there with the type the code expects. ResourceLayoutTests.txt was generated once from the code's
    // FindViewById<T>(Resource.Id.x) lookups and menu handlers.
    [Collection(InProcessLauncher.Name)]
    public class ResourceLayoutTests
    {
        [Fact]
        public void EveryLayoutAndMenuHoldsTheIdsTheCodeLooksUp()
        {
            var activity = LauncherHost.Program.Start(HostSession.NewDevice(("com.example.mail", "Mail")), out string error);
            Assert.True(activity != null, error);
            var problems = new List<string>();
            // Lines read "layout <name> <scope> <id:Type>..." or "menu <name|name...> <id>...",
            // and any other line is skipped.
            foreach (var line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ResourceLayoutTests.txt")))
            {
                // RemoveEmptyEntries lets fields be separated by more than one space.
                string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (line.StartsWith("layout "))
                    MainThread.Run(() => CheckLayout(activity, parts[1], parts[2], parts.Skip(3), problems));
                else if (line.StartsWith("menu "))
                    MainThread.Run(() => CheckMenu(activity, parts[1].Split('|'), parts.Skip(2), problems));
            }
            // The launcher is stopped before the final assertion, so a non-empty problem list
            // doesn't leave it running for the next test in the collection.
            InProcessLauncher.Stop();
            Assert.True(problems.Count == 0, string.Join("\n", problems));
        }

        static void CheckLayout(Activity activity, string layout, string scope, IEnumerable<string> lookups, List<string> problems)
        {
            View root;
            try
            {
                // Any exception from inflating, whatever its cause, becomes one problem and skips
                // this layout's lookups.
                root = activity.LayoutInflater.Inflate(Constant(typeof(Designer.Layout), layout), null);
            }
            catch (Exception e)
            {
                problems.Add($"{layout}: does not inflate: {e.GetBaseException().Message}");
                return;
            }
            // Scope "-" means the root alone. Otherwise a view is a scope if its id is the named
            // id or any class in its chain has that name. For example, scope "TiledAppControl"
            // picks every such view, and each one is checked on its own.
            var scopes = Tree(root).Where(v => scope == "-" ? v == root : IdOf(v) == Constant(typeof(Designer.Id), scope) || TypeNames(v).Contains(scope)).ToList();
            if (scopes.Count == 0)
                problems.Add($"{layout}: no {scope}");
            foreach (var view in scopes)
                foreach (var lookup in lookups)
                {
                    // Each lookup must have the form id:Type, for example "label1:TextView".
                    string[] idType = lookup.Split(':');
                    int id = Constant(typeof(Designer.Id), idType[0]);
                    // The search covers the scope view itself and its whole subtree, and the first
                    // view with the id in depth-first order wins.
                    var found = Tree(view).FirstOrDefault(v => IdOf(v) == id);
                    if (found == null)
                        problems.Add($"{layout}/{scope}: no {idType[0]}");
                    else if (!TypeNames(found).Contains(idType[1]))
                        problems.Add($"{layout}/{scope}: {idType[0]} is {found.GetType().Name}, the code wants {idType[1]}");
                }
        }

        static void CheckMenu(Activity activity, string[] menus, IEnumerable<string> itemIds, List<string> problems)
        {
            // Ids are pooled across all the menus on the line, so an item passes if any one of
            // them has it.
            var items = new HashSet<int>();
            foreach (var menuName in menus)
            {
                // The cast requires the started activity to be a MainActivityBase.
                var menu = new IconizedMenu((MainActivityBase)activity, activity.Window.DecorView);
                try
                {
                    menu.Inflate(Constant(typeof(Designer.Menu), menuName));
                }
                catch (Exception e)
                {
                    problems.Add($"menu {menuName}: does not inflate: {e.GetBaseException().Message}");
                    continue;
                }
                // The inflated item ids are read from the menu's private id-to-item dictionary by
                // reflection, and its keys are the ids.
                var byId = (System.Collections.IDictionary)typeof(IconizedMenu).GetField("menuItemIdToMenuItemDictionary", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
                foreach (int id in byId.Keys)
                    items.Add(id);
            }
            foreach (var itemId in itemIds)
                if (!items.Contains(Constant(typeof(Designer.Id), itemId)))
                    problems.Add($"menu {string.Join("|", menus)}: no item {itemId}");
        }

        /// <summary>
        /// Looks up a public static field of the designer class by name. An unknown name returns
        /// the sentinel, int.MinValue by default, instead of throwing.
        /// </summary>
        static int Constant(Type type, string name, int missing = int.MinValue)
        {
            var field = type.GetField(name);
            return field == null ? missing : (int)field.GetValue(null);
        }

        static int IdOf(View view) => view.Id;

        static IEnumerable<string> TypeNames(View view)
        {
            // Yields the simple name of the runtime class, then each base class in turn up to
            // Object.
            for (var type = view.GetType(); type != null; type = type.BaseType)
                yield return type.Name;
        }

        /// <summary>
        /// Yields the view and then its descendants in depth-first pre-order.
        /// </summary>
        static IEnumerable<View> Tree(View view)
        {
            yield return view;
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var child in Tree(group.GetChildAt(i)))
                        yield return child;
        }
    }
}
