using Prism.Mvvm;

namespace DBBuilder.ViewModels
{
    /// <summary>
    /// SetProperty raises PropertyChanged only when the value actually changes, so bindings refresh
    /// only on real changes.
    /// </summary>
    public class ViewModelBase : BindableBase
    {
        private string _title;
        /// <summary>
        /// Title property
        /// </summary>
        public string Title
        {
            get { return this._title; }
            set { this.SetProperty(ref this._title, value); }
        }

        /// <summary>
        /// Starts false until a caller marks the view model busy.
        /// </summary>
        private bool _isBusy = false;
        /// <summary>
        /// Designate a business event procuce is going on treatment
        /// </summary>
        public bool IsBusy
        {
            get { return this._isBusy; }
            set { this.SetProperty(ref this._isBusy, value); }
        }

        private string _busyContent;
        /// <summary>
        /// Busy content's message
        /// </summary>
        public string BusyContent
        {
            get { return this._busyContent; }
            set { this.SetProperty(ref this._busyContent, value); }
        }
    }
}
