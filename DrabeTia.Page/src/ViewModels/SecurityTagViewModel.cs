/*
 * Shows and edits the current security's mark, mark colour and dated note list, and persists them
 * through the shared tag service. StartRefreshDataCommand loads the main view's current security,
 * fetches its name, reads the mark and tags, then subscribes to security changes. Each later
 * change repeats that load. StopRefreshDataCommand drops blank notes, saves the store under the
 * account folder and unsubscribes. The note list always keeps a blank entry at index 0 for new
 * input. Edits to any note's Content are written to the service as they happen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.Util;
using ReactiveUI;
using System.Reactive.Linq;
using Privotec.Core;
using Privotec.Sdk;
using DrabeTia.Util.Inherit;
using DrabeTia.Util.Platform;

namespace DrabeTia.Page.ViewModels
{
    public class SecurityTagViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared store for marks, colours, names and notes, keyed by security and, for notes, by
        /// date.
        /// </summary>
        private readonly ISecurityTagService _securityTagService;
        private Security _currentSecurity;
        public Security CurrentSecurity
        {
            get { return _currentSecurity; }
            set
            {
                this.RaiseAndSetIfChanged(ref _currentSecurity, value);
            }
        }

        private string _currentSecurityName;
        public string CurrentSecurityName
        {
            get { return _currentSecurityName; }
            set
            {
                this.RaiseAndSetIfChanged(ref _currentSecurityName, value);
            }
        }

        private string _displayMark;
        public string DisplayMark
        {
            get { return _displayMark; }
            set
            {
                // Writes the new mark and also the current colour, so a stored mark never lacks a
                // colour entry.
                if (!Security.IsNullOrBad(CurrentSecurity))
                {
                    _securityTagService.AddOrUpdateMark(CurrentSecurity, value);
                    _securityTagService.AddOrUpdateColor(CurrentSecurity, DisplayMarkColor);
                }
                this.RaiseAndSetIfChanged(ref _displayMark, value);
            }
        }

        /// <summary>
        /// Used until RefreshQuoteMark reads a stored colour for a valid security, and where none is stored.
        /// </summary>
        private string _displayMarkColor = "Brush.Cyan7";
        public string DisplayMarkColor
        {
            get { return _displayMarkColor; }
            set
            {
                if (!Security.IsNullOrBad(CurrentSecurity))
                {
                    _securityTagService.AddOrUpdateColor(CurrentSecurity, value);
                }
                this.RaiseAndSetIfChanged(ref _displayMarkColor, value);
            }
        }

        private PrivotecObservableCollection<SecurityTagPM> _displayTags = new PrivotecObservableCollection<SecurityTagPM>();
        public PrivotecObservableCollection<SecurityTagPM> DisplayTags
        {
            get { return _displayTags; }
            set
            {
                this.RaiseAndSetIfChanged(ref _displayTags, value);
            }
        }

        public SecurityTagViewModel()
        {
            // Per-account folder that StopRefreshDataHandle passes to SaveData.
            _userPath = Path.Combine(AppPath.UserFolder, Privotec.Core.DataCenter.Current.UserToken.Info.Account);
            _securityTagService = SecurityTagService.Instance;

            StopRefreshDataCommand = ReactiveCommand.Create(StopRefreshDataHandle);
            StartRefreshDataCommand = ReactiveCommand.Create(StartRefreshDataHandle);
            AddEmptyTagCommand = ReactiveCommand.Create(AddEmptyTagHandle);
            DeleteTagCommand = ReactiveCommand.Create<DateTime>(DeleteTagHandle);
        }

        private readonly string _userPath;
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> StartRefreshDataCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> StopRefreshDataCommand { get; private set; }
        public ReactiveCommand<bool, System.Reactive.Unit> IsSelectedGlobalTagsCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> AddEmptyTagCommand { get; private set; }
        public ReactiveCommand<DateTime, System.Reactive.Unit> DeleteTagCommand { get; private set; }

        /// <summary>
        /// Set only between Start and Stop, so a change event that arrives after stopping does
        /// nothing.
        /// </summary>
        private bool _isShow;

        private async void MainViewModel_CurrentSecurityChangedEvent(Security currentSecurity)
        {
            if (!_isShow) return;

            CurrentSecurity = currentSecurity;
            // The name is awaited first because RefreshQuoteDisplayTags copies it into every note
            // entry it builds.
            var securityName = await RequestSecurityName(currentSecurity);
            if (!_isShow || CurrentSecurity != currentSecurity) return;
            CurrentSecurityName = securityName;
            RefreshQuoteMark();
            RefreshQuoteDisplayTags();
        }

        private async void StartRefreshDataHandle()
        {
            _isShow = true;

            // Reads the current security directly, since no change event fires for the security
            // already shown when the panel opens.
            CurrentSecurity = MainController.Instance.MainViewModel.CurrentSecrity;
            var security = CurrentSecurity;
            var securityName = await RequestSecurityName(security);
            if (!_isShow) return;
            if (CurrentSecurity == security)
            {
                CurrentSecurityName = securityName;
                RefreshQuoteMark();
                RefreshQuoteDisplayTags();
            }

            // Subscribed after the first load and removed in StopRefreshDataHandle; any earlier
            // subscription is removed first so the handler runs once per change.
            MainController.Instance.MainViewModel.CurrentSecurityChangedEvent -= MainViewModel_CurrentSecurityChangedEvent;
            MainController.Instance.MainViewModel.CurrentSecurityChangedEvent += MainViewModel_CurrentSecurityChangedEvent;
        }

        private void StopRefreshDataHandle()
        {
            _isShow = false;

            // Deletes blank notes from the service before saving, so the saved file holds only
            // notes with text.
            ClearEmptyTag();
            DisplayTags = new PrivotecObservableCollection<SecurityTagPM>();

            var filePath = _securityTagService.SaveData(_userPath);

            // Passes the saved file's path to AddAccess777Rule, and only when PlatfromFormulas is
            // set.
            MyAppBuilderDesktopExtensions.PlatfromFormulas?.AddAccess777Rule(filePath);
            MainController.Instance.MainViewModel.CurrentSecurityChangedEvent -= MainViewModel_CurrentSecurityChangedEvent;
        }

        private void AddEmptyTagHandle()
        {
            CreateEmptyQuoteDisplayTag();
        }
        /// <summary>
        /// Notes are keyed by security and exact date, so the first entry whose Date matches is the
        /// one removed from both the list and the service.
        /// </summary>
        private void DeleteTagHandle(DateTime dateTime)
        {
            var pm = DisplayTags.FirstOrDefault(item => item.Date == dateTime);
            DisplayTags.Remove(pm);
            _securityTagService.DeleteTag(CurrentSecurity, dateTime);
        }

        /// <summary>
        /// Only Content changes are written, and only for a valid security. An empty string is
        /// stored too, and ClearEmptyTag deletes it later.
        /// </summary>
        private void PmTag_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is SecurityTagPM pm && !Security.IsNullOrBad(pm.Security) && e.PropertyName == nameof(pm.Content))
            {
                _securityTagService.AddOrUpdateTag(pm.Security, pm.Date, pm.Content);
            }
        }

        /// <summary>
        /// Assigns the backing fields instead of the public setters, so loading stored values does
        /// not write them back to the service.
        /// </summary>
        private void RefreshQuoteMark()
        {
            if (!Security.IsNullOrBad(CurrentSecurity))
            {
                var mark = _securityTagService.GetMark(CurrentSecurity);
                this.RaiseAndSetIfChanged(ref _displayMark, mark, nameof(DisplayMark));

                var color = _securityTagService.GetColor(CurrentSecurity) ?? "Brush.Cyan7";
                this.RaiseAndSetIfChanged(ref _displayMarkColor, color, nameof(DisplayMarkColor));
            }
        }

        /// <summary>
        /// Before replacing the list, the old top entry is committed or dropped and blank notes are
        /// deleted, all against the previous security's entries. The new list is the stored notes
        /// plus a blank entry at index 0.
        /// </summary>
        private void RefreshQuoteDisplayTags()
        {
            if (Security.IsNullOrBad(CurrentSecurity))
            {
                DisplayTags = new PrivotecObservableCollection<SecurityTagPM>();
            }
            else
            {
                SaveOrRemoveLastesdTag();
                ClearEmptyTag();
                var collections = new PrivotecObservableCollection<SecurityTagPM>();

                var gettedData = _securityTagService.GetTags(CurrentSecurity);
                foreach (var attr in gettedData)
                {
                    var pm = new SecurityTagPM()
                    {
                        Security = CurrentSecurity,
                        SecurityName = CurrentSecurityName,
                        Date = attr.Date,
                        Content = attr.Content,
                    };
                    pm.PropertyChanged += PmTag_PropertyChanged;
                    collections.Add(pm);
                }
                // Example: with two stored notes the list ends as [blank, note1, note2], and the
                // blank carries the current server time as its key.
                collections.Insert(0, CreateEmptyTag());
                DisplayTags = collections;
            }
        }

        /// <summary>
        /// Example: if the top entry holds "abc" it is saved with its name. If it is blank it is
        /// removed. Either way a fresh blank entry goes on top.
        /// </summary>
        private void CreateEmptyQuoteDisplayTag()
        {
            if (Security.IsNullOrBad(CurrentSecurity))
            {
                return;
            }
            SaveOrRemoveLastesdTag();
            DisplayTags.Insert(0, CreateEmptyTag());
        }

        /// <summary>
        /// The date comes from server time, so two blanks created in the same instant would share a
        /// key.
        /// </summary>
        private SecurityTagPM CreateEmptyTag()
        {
            var pm = new SecurityTagPM()
            {
                Security = CurrentSecurity,
                SecurityName = CurrentSecurityName,
                Date = Privotec.Core.DataCenter.Current.ServerTimeV2,
            };
            pm.PropertyChanged += PmTag_PropertyChanged;
            return pm;
        }

        /// <summary>
        /// Only the top entry is checked, because new notes are only ever inserted at index 0.
        /// </summary>
        private void SaveOrRemoveLastesdTag()
        {
            var latestModel = DisplayTags.FirstOrDefault();
            if (latestModel != null && !Security.IsNullOrBad(latestModel.Security))
            {
                if (!string.IsNullOrEmpty(latestModel.Content))
                {
                    _securityTagService.AddOrUpdateTag(latestModel.Security, latestModel.Date, latestModel.Content);
                    _securityTagService.AddOrUpdateName(latestModel.Security, latestModel.SecurityName);
                }
                else
                {
                    DisplayTags.Remove(latestModel);
                    _securityTagService.DeleteTag(latestModel.Security, latestModel.Date);
                }
            }
        }

        /// <summary>
        /// Only deletes from the service. The entries stay in DisplayTags until the caller replaces
        /// the collection.
        /// </summary>
        private void ClearEmptyTag()
        {
            if (DisplayTags == null)
            {
                return;
            }

            var emptyTags = DisplayTags.Where(item => string.IsNullOrEmpty(item.Content)).ToList();
            foreach (var tag in emptyTags)
            {
                _securityTagService.DeleteTag(tag.Security, tag.Date);
            }
        }

        /// <summary>
        /// Requests only the security_name field. Returns an empty string when there is no response
        /// or the field is missing from the reply.
        /// </summary>
        private async Task<string> RequestSecurityName(Security security)
        {
            var _securityNameField = Privotec.Core.QuoteFields.security_name;
            string securityName = string.Empty;
            var requestFields = new List<QuoteField> { _securityNameField, };
            var responses = await Privotec.Core.DataCenter.Current.RequestRealtimeV2(security, requestFields);
            var response = responses.FirstOrDefault();
            if (response == null)
            {
                return securityName;
            }
            var replyData = new RealtimeReplyData(new[] { response }, security, requestFields);
            if (replyData.data.TryGetValue(security, out Dictionary<Field, object> fieldValue))
            {
                if (fieldValue.TryGetValue(_securityNameField, out object value))
                {
                    securityName = value.ToString();
                }
            }
            return securityName;
        }
    }

    /// <summary>
    /// One dated note row. Every setter raises PropertyChanged, even when the value is the same, so
    /// each assignment to Content reaches PmTag_PropertyChanged.
    /// </summary>
    public class SecurityTagPM : INotifyPropertyChanged
    {
        private Security _security;
        public Security Security
        {
            get { return _security; }
            set
            {
                _security = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Security)));
            }
        }

        private string _securityName;
        public string SecurityName
        {
            get { return _securityName; }
            set
            {
                _securityName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SecurityName)));
            }
        }

        private DateTime _date;
        public DateTime Date
        {
            get { return _date; }
            set
            {
                _date = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Date)));
            }
        }

        private string _content;
        public string Content
        {
            get { return _content; }
            set
            {
                _content = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Content)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
