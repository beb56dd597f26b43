using System;

using Android.App;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;
using MvvmCross.Core.Views;
using MvvmCross.Binding.Droid.Views;
using Android.Content;
using MvvmCross.Platform.Droid.Views;
using SOLTENOR.PluginFramework.BaseContracts;
using ZXing.Mobile;
using System.IO;
using ZXing.Common;
using Android.Graphics;
using Android.Runtime;
using MvvmCross.Platform.Core;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    /// <summary>
    /// The custom activity from MvxController from MvvmCross
    /// </summary>
    public class MvxAndroidActivity : EventSourceAndroidActivity, IMvxAndroidView, IMvxView, IMvxDataConsumer, IMvxLayoutInflaterHolder, IMvxStartActivityForResult, IMvxBindingContextOwner
    {
        /// <summary>
        /// The binding context is created in the constructor, so it already exists when
        /// SetContentView inflates a layout through it.
        /// </summary>
        protected MvxAndroidActivity()
        {
            //Binding
            BindingContext = new MvxAndroidBindingContext(this, this, null);
            this.AddEventListeners();
        }

        /// <summary>
        /// Gets or sets the Data Context
        /// </summary>
        /// <value>The Data Context.</value>
        public object DataContext
        {
            get
            {
                return BindingContext.DataContext;
            }

            set
            {
                BindingContext.DataContext = value;
            }
        }

        /// <summary>
        /// Gets or sets the View model.
        /// </summary>
        /// <value>The view model.</value>
        public IMvxViewModel ViewModel
        {
            // This is null when the data context is not an IMvxViewModel.
            get
            {
                return DataContext as IMvxViewModel;
            }
            // OnViewModelSet runs after the data context is assigned, so overrides already see the
            // new view model and its bindings.
            set
            {
                DataContext = value;
                OnViewModelSet();
            }
        }

        /// <summary>
        /// This goes through the inherited override, so StartActivityForResultCalled is still
        /// raised before Android starts the activity.
        /// </summary>
        public void MvxInternalStartActivityForResult(Intent intent, int requestCode)
        {
            base.StartActivityForResult(intent, requestCode);
        }

        /// <summary>
        /// Gets or sets the binding context.
        /// </summary>
        /// <value>The binding context.</value>
        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// MvvmCross uses the set content view method to inflate the corresponding layout for the ViewModel,
        /// we are going to override this method to use our BindingContext to inflate the view.
        /// </summary>
        /// <param name="layoutResId">Layout res identifier.</param>
        public override void SetContentView(int layoutResId)
        {
            //setting the view with databinding
            var view = this.BindingInflate(layoutResId, null);
            // The inflated view already carries its bindings. Calling the int overload here would
            // re-enter this override.
            SetContentView(view);
        }

        #region IMvxAndroidView implementation

        /// <summary>
        /// Override this method to be notified when the active ViewModel is set. This is useful for when you need to run some setup logic, e.g. filling up a spinner with a ViewModel list.
        /// </summary>
        protected virtual void OnViewModelSet()
        {
        }

        #endregion

        /// <summary>
        /// The base call raises ActivityResultCalled first, so listeners see every result. Only an
        /// Ok result with request code 1001 is then decoded, from the content URI in data.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok && requestCode == 1001)
            {
                Android.Net.Uri imageUri = data?.Data;
                var imageBitmap = BitmapFactory.DecodeStream(ContentResolver.OpenInputStream(imageUri));
                using (var stream = new MemoryStream())
                {
                    // PNG is lossless, so the quality argument of 0 does not lower the image
                    // quality.
                    imageBitmap.Compress(Bitmap.CompressFormat.Png, 0, stream);
                    stream.ToArray();
                }

                // DISPOSE OF THE BITMAPS MANUALLY TO FREE UP MEMORY 
                imageBitmap.Dispose();
            }
        }
    }
}
