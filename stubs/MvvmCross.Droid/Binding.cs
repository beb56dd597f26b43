// Stand-in for MvvmCross 5's Android binding and activity event-source types (not served by any
// registry here). Only SOLTENOR.PluginFramework.Base.Droid's MvxAndroidActivity and EventSourceAndroidActivity name them, and nothing
// creates those activities, so these are the declarations they compile against, with plain behaviour.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.Views;
using MvvmCross.Platform.Core;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxDataConsumer
    {
        object DataContext { get; set; }
    }

    /// <summary>
    /// This stub declares no members beyond DataContext, unlike the MvvmCross interface, which also
    /// offers a DataContextChanged event and ways to register and clear bindings.
    /// </summary>
    public interface IMvxBindingContext : IMvxDataConsumer
    {
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }
}

namespace MvvmCross.Binding.Droid.BindingContext
{
    public interface IMvxLayoutInflaterHolder
    {
    }

    public class MvxAndroidBindingContext : IMvxBindingContext
    {
        public MvxAndroidBindingContext(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object source)
        {
            // The layout inflater holder is dropped here, while the MvvmCross context keeps it for
            // inflating bound layouts; setting DataContext here only stores the value and updates
            // no bindings.
            Context = context;
            DataContext = source;
        }

        public Context Context { get; }

        public object DataContext { get; set; }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        /// <summary>The stand-in inflates no layout files: the view is an empty one for the activity.</summary>
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
            => new View(((MvxAndroidBindingContext)owner.BindingContext).Context);
    }
}

namespace MvvmCross.Binding.Droid.Views
{
    internal static class NamespaceMarker
    {
    }
}

namespace MvvmCross.Platform.Droid.Views
{
    public class MvxStartActivityForResultParameters
    {
        public MvxStartActivityForResultParameters(Intent intent, int requestCode)
        {
            Intent = intent;
            RequestCode = requestCode;
        }

        public Intent Intent { get; }
        public int RequestCode { get; }
    }

    public class MvxActivityResultParameters
    {
        public MvxActivityResultParameters(int requestCode, Result resultCode, Intent data)
        {
            RequestCode = requestCode;
            ResultCode = resultCode;
            Data = data;
        }

        public int RequestCode { get; }
        public Result ResultCode { get; }
        public Intent Data { get; }
    }

    public interface IMvxEventSourceActivity : IMvxDisposeSource
    {
        event EventHandler<MvxValueEventArgs<Bundle>> CreateWillBeCalled;
        event EventHandler<MvxValueEventArgs<Bundle>> CreateCalled;
        event EventHandler DestroyCalled;
        event EventHandler<MvxValueEventArgs<Intent>> NewIntentCalled;
        event EventHandler ResumeCalled;
        event EventHandler PauseCalled;
        event EventHandler StartCalled;
        event EventHandler RestartCalled;
        event EventHandler StopCalled;
        event EventHandler<MvxValueEventArgs<Bundle>> SaveInstanceStateCalled;
        event EventHandler<MvxValueEventArgs<MvxStartActivityForResultParameters>> StartActivityForResultCalled;
        event EventHandler<MvxValueEventArgs<MvxActivityResultParameters>> ActivityResultCalled;
    }
}

namespace MvvmCross.Droid.Views
{
    using MvvmCross.Platform.Droid.Views;

    public interface IMvxStartActivityForResult
    {
        void MvxInternalStartActivityForResult(Intent intent, int requestCode);
    }

    public interface IMvxAndroidView : IMvxView, IMvxLayoutInflaterHolder, IMvxStartActivityForResult
    {
    }

    public static class MvxActivityViewExtensions
    {
        /// <summary>The stand-in keeps no per-activity view model life cycle, so there is nothing to attach.</summary>
        public static void AddEventListeners(this IMvxEventSourceActivity activity)
        {
        }
    }
}
