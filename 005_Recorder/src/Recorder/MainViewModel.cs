/*
 * Holds the recordings shown by the view as an observable collection, loaded from the *.rec files
 * in isolated storage. A favourites toggle makes Items return a filtered copy instead. Each change
 * raises PropertyChanged for "Items", so bindings re-read the property and rebuild the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.IsolatedStorage;


namespace Recorder.ViewModels
{
    public class MainViewModel : INotifyPropertyChanged
    {
        private string _sampleProperty = "Sample Runtime Property Value";
        /// <summary>
        /// When set, Items returns only favourite recordings; ToogleFavorities flips it.
        /// </summary>
        private bool favfilter = false;

        public MainViewModel()
        {
            this._Items = new ObservableCollection<Recording>();
        }




        /// <summary>
        /// A collection for Recording objects.
        /// </summary>
        private ObservableCollection<Recording> _Items;
        public ObservableCollection<Recording> Items
        {
            get
            {
                if (!favfilter)
                {
                    return _Items;
                }
                
                // A new collection is built on every read while filtering is on, so adding or
                // removing through it does not change _Items.
                ObservableCollection<Recording> fav = new ObservableCollection<Recording>();
                    
                foreach(Recording r in _Items)
                {
                    if (r.IsFavorite)
                    {
                        fav.Add(r);
                    }
                }

                return fav;
            }
        }

        /// <summary>
        /// Always the full backing collection, whatever the filter state.
        /// </summary>
        public ObservableCollection<Recording> AllItems
        {
            get
            {
                return _Items;
            }
        }
       
        /// <summary>
        /// Sample ViewModel property; this property is used in the view to display its value using a Binding
        /// </summary>
        /// <returns></returns>
        public string SampleProperty
        {
            get
            {
                return _sampleProperty;
            }
            set
            {
                // The event is raised only when the value actually changes.
                if (value != _sampleProperty)
                {
                    _sampleProperty = value;
                    NotifyPropertyChanged("SampleProperty");
                }
            }
        }

        public bool IsDataLoaded
        {
            get;
            private set;
        }

        /// <summary>
        /// Loads the saved recordings (*.rec files) into the Items collection.
        /// </summary>
        public void LoadData()
        {
            try
            {
                IsolatedStorageFile fileStore = IsolatedStorageFile.GetUserStoreForApplication();
                string[] files = fileStore.GetFileNames("*.rec");
                foreach (string file in files)
                {
                    // A file that fails to load is skipped; the rest still load and are added to
                    // any recordings already held.
                    try
                    {
                        _Items.Add(Recording.LoadFromFile(file));
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception) { }
            NotifyPropertyChanged("Items");

            // Set even when listing the store failed, so it means a load was attempted.
            this.IsDataLoaded = true;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        // Used to notify Silverlight that a property has changed.
        private void NotifyPropertyChanged(String propertyName)
        {
            // Copies the handler first so a listener unsubscribing between the null check and the
            // call cannot cause a null invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion


        public void ClearData()
        {
            _Items.Clear();
            NotifyPropertyChanged("Items");
        }

        #region APP SPECIFIC - addRecording and removeRecording

        //Called from the Recorder page, to Save the Recording
        public void addRecording(Recording recording)
        {
            // A recording already present is ignored; new ones go first, so the newest appears at
            // the top.
            if (!_Items.Contains(recording))
            {
                _Items.Insert(0, recording);
                NotifyPropertyChanged("Items");
            }
        }

        public void deleRecording(Recording recording)
        {
            _Items.Remove(recording);
            NotifyPropertyChanged("Items");
        }

        #endregion

        /// <summary>
        /// Raising "Items" makes bindings read the property again and receive the other view.
        /// </summary>
        public void ToogleFavorities()
        {
            favfilter = !favfilter;
            NotifyPropertyChanged("Items");
        }


        /// <summary>
        /// Lets callers refresh the bound list after changing a recording in place, such as its
        /// favourite flag, which the filtered view depends on.
        /// </summary>
        public void UpdateUI()
        {
            NotifyPropertyChanged("Items");
        }
    }
}
