/*
 * Represents one recorded call as two files in isolated storage: a sound file and a ".rec" file
 * holding the call's metadata in a fixed binary layout. A recording is built from a saved video
 * path, or rebuilt from its ".rec" file by LoadFromFile. ProcessRecording extracts the audio track
 * from the MP4 into an AAC file with FluorineFx and switches the recording over to that file.
 * UI-facing properties raise PropertyChanged, and the thread each one requires is explained on
 * that property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.ComponentModel;
using System.Device.Location;
using System.Threading;
using FluorineFx.IO;
using FluorineFx.IO.Mp4;
using FluorineFx.Util;
using Project.Common;

namespace Recorder
{
    /// <summary>
    /// Derives from DependencyObject for its Dispatcher. The setters use it to detect whether they
    /// run on the UI thread.
    /// </summary>
    public class Recording : DependencyObject, INotifyPropertyChanged
    {
        private string shareUrl;
        private bool isPlaying;
        private bool isSelected;
        private bool isFavorite;
        /// <summary>
        /// One application store shared by every Recording. Each file name below is relative to it.
        /// </summary>
        public static IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();
        public IsolatedStorageFileStream writestream = null;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// For deserialization
        /// </summary>
        private Recording()
        {
        }
        /// <summary>
        /// Created for record
        /// </summary>
        /// <param name="datetime"></param>
        private Recording(DateTime datetime)
        {
            // The file stem is the date as a four-digit year and two-digit month and day joined by
            // hyphens.
            string fileStem = string.Format("{0:D4}-{1:D2}-{2:D2}", datetime.Year, datetime.Month, datetime.Day);

            SoundFileName = fileStem + ".wav";
            RecordFileName = fileStem + ".rec";
            Location = GeoCoordinate.Unknown;
            SpaceTime = new SpaceTime();
            shareUrl = "";
            int seq = 0;
            // Appends -1, -2 and so on until no ".rec" file with that name exists. For example, if
            // stem.rec and stem-1.rec exist, the names become stem-2.wav and stem-2.rec.
            while (storage.FileExists(RecordFileName))
            {
                ++seq;
                SoundFileName = fileStem + "-" + seq + ".wav";
                RecordFileName = fileStem + "-" + seq + ".rec";
            }
        }
        /// <summary>
        /// The metadata file shares the video's name with ".mp4" replaced by ".rec". Name and
        /// number start empty, so Serialize can write them.
        /// </summary>
        public Recording(string videoFilePath, DateTime callStartTime, DateTime callEndTime)
        {
            SoundFileName = videoFilePath;
            RecordFileName = videoFilePath.Replace(".mp4", ".rec");
            Location = GeoCoordinate.Unknown;
            shareUrl = "";
            CallName = "";
            CallNumber = "";
            CallStartTime = callStartTime;
            CallEndTime = callEndTime;
            this.SpaceTime = new SpaceTime();
            // Duration is end minus start. For example, a call from 10:00:00 to 10:02:30 gives
            // 00:02:30.
            this.SpaceTime.Time = callEndTime - CallStartTime;
            // Space is the sound file's length in bytes. It stays at SpaceTime's default when the
            // file cannot be opened.
            IsolatedStorageFileStream iss = GetStreamForRead();
            if (iss != null)
            {
                using (iss)
                {
                    this.SpaceTime.Space = iss.Length;
                }
            }
        }

        /// <summary>
        /// The field order here must match Deserialize exactly, since the format has no tags or
        /// version. Times are written as text and parsed back.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            // A null Location is written as GeoCoordinate.Unknown, so two doubles are always
            // written.
            GeoCoordinate l = Location ?? GeoCoordinate.Unknown;
            writer.Write(l.Latitude);
            writer.Write(l.Longitude);
            writer.Write(RecordFileName);
            writer.Write(SoundFileName);
            writer.Write(SpaceTime.Space);
            writer.Write(SpaceTime.Time.ToString());
            writer.Write(CallName);
            writer.Write(CallNumber);
            writer.Write(CallStartTime.ToString());
            writer.Write(CallEndTime.ToString());
            writer.Write(shareUrl);
            writer.Write(isFavorite);
            writer.Write(IsProcessed);
        }

        /// <summary>
        /// Reads fields in the same order Serialize writes them. A truncated file throws
        /// EndOfStreamException, and unparsable time text throws FormatException.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            double latitude = reader.ReadDouble();
            double longitude = reader.ReadDouble();
            Location = new GeoCoordinate(latitude, longitude);
            RecordFileName = reader.ReadString();
            SoundFileName = reader.ReadString();
            SpaceTime = new SpaceTime();
            SpaceTime.Space = reader.ReadInt64();
            SpaceTime.Time = TimeSpan.Parse(reader.ReadString());
            CallName = reader.ReadString();
            CallNumber = reader.ReadString();
            CallStartTime = DateTime.Parse(reader.ReadString());
            CallEndTime = DateTime.Parse(reader.ReadString());
            shareUrl = reader.ReadString();
            isFavorite = reader.ReadBoolean();
            IsProcessed = reader.ReadBoolean();
        }

        /// <summary>
        /// Throws if the file is missing or unreadable. The private constructor leaves every field
        /// to Deserialize.
        /// </summary>
        public static Recording LoadFromFile(string recfilename)
        {
            using (var loadstream = storage.OpenFile(recfilename, FileMode.Open))
            using (BinaryReader reader = new BinaryReader(loadstream))
            {
                Recording p = new Recording();
                p.Deserialize(reader);
                return p;
            }
        }

        /// <summary>
        /// FileMode.Create replaces any earlier ".rec" content. The display text is refreshed only
        /// when called on the UI thread.
        /// </summary>
        public void SaveToFile()
        {
            using (var savestream = storage.OpenFile(RecordFileName, FileMode.Create))
            {
                using (BinaryWriter writer = new BinaryWriter(savestream))
                {
                    //serialize the part you want to save and write to the 'savestream'
                    Serialize(writer);
                    writer.Close();
                    savestream.Close();
                }
            }
            if (Dispatcher.CheckAccess() && PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("TitleAndDescription"));
            }
        }
        public string ShareUrl
        {
            get
            {
                return shareUrl;
            }
            // The new value is always stored. Notifications, including the combined description,
            // are raised only on the UI thread.
            set
            {
                if (value != shareUrl)
                {
                    shareUrl = value;
                    if (PropertyChanged != null && Dispatcher.CheckAccess())
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("ShareUrl"));
                        PropertyChanged(this, new PropertyChangedEventArgs("TitleAndDescription"));
                    }
                }
            }
        }

        public bool IsPlaying
        {
            get
            {
                return isPlaying;
            }
            // Unlike ShareUrl, a change made off the UI thread is dropped entirely, not just left
            // unannounced. IsSelected and IsFavorite behave the same way.
            set
            {
                if (value != isPlaying && Dispatcher.CheckAccess())
                {
                    isPlaying = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsPlaying"));
                    }
                }
            }
        }
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (value != isSelected && Dispatcher.CheckAccess())
                {
                    isSelected = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                    }
                }
            }
        }

        public bool IsFavorite
        {
            get
            {
                return isFavorite;
            }
            set
            {
                if (value != isFavorite && Dispatcher.CheckAccess())
                {
                    isFavorite = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsFavorite"));
                    }
                }
            }
        }
        public GeoCoordinate Location { set; get; }
        public string Title
        {
            get
            {
                // The ".rec" file name without its extension, so stem-2.rec gives stem-2.
                return RecordFileName.Replace(".rec", "");
            }
        }
        public string TitleAndDescription
        {
            get
            {
                // If either the name or the number is missing, the first line shows a placeholder
                // and the start time. Otherwise it shows the name, the number, and the date at the
                // end.
                if (string.IsNullOrEmpty(CallName) || string.IsNullOrEmpty(CallNumber))
                {
                    return string.Format("{0}\n{1}\n{2} , {3}", "Unkwown Contact", CallStartTime.ToString(), SpaceTime.FormattedTime, SpaceTime.FormattedSpace);
                }
                return string.Format("{0}\n{1}\n{2},{3},{4}", CallName, CallNumber, SpaceTime.FormattedTime, SpaceTime.FormattedSpace, CallStartTime.ToShortDateString());
            }
        }
        public string CallNumber { set; get; }
        public string CallName { set; get; }
        public DateTime CallStartTime { set; get; }
        public DateTime CallEndTime { set; get; }
        public bool IsProcessed { set; get; }
        public string SoundFileName { get; protected set; }
        public string RecordFileName { get; protected set; }
        public SpaceTime SpaceTime { get; protected set; }

        /// <summary>
        /// Runs on a pool thread and returns at once; nothing reports whether deletion succeeded.
        /// </summary>
        public void Delete()
        {
            ThreadPool.QueueUserWorkItem((ctx) =>
            {
                // Waits up to 3 seconds, or less if App.appExiting is signalled first.
                App.appExiting.WaitOne(3000);
                // Up to three attempts per file; any exception triggers the next attempt, and the
                // first success stops the loop.
                for (int i = 0; i < 3; ++i)
                {
                    try
                    {
                        Recording.storage.DeleteFile(RecordFileName);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    break;
                }
                for (int i = 0; i < 3; ++i)
                {
                    try
                    {
                        Recording.storage.DeleteFile(SoundFileName);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    break;
                }
                return;
            });
        }

        /// <summary>
        /// Returns null on any open failure instead of throwing. A returned stream belongs to the
        /// caller, who must dispose it.
        /// </summary>
        public IsolatedStorageFileStream GetStreamForRead()
        {
            IsolatedStorageFileStream soundstream = null;
            try
            {
                soundstream = Recording.storage.OpenFile(SoundFileName, FileMode.Open);
            }
            catch (Exception)
            {
            }
            return soundstream;
        }

        public IsolatedStorageFileStream GetStreamForWrite()
        {
            IsolatedStorageFileStream soundstream = null;
            try
            {
                // Writes to the AAC target name: ".mp4" in the sound name becomes "-sound.aac".
                // FileMode.Create truncates any earlier output.
                soundstream = Recording.storage.OpenFile(SoundFileName.Replace(".mp4", "-sound.aac"), FileMode.Create);
            }
            catch (Exception)
            {
            }
            return soundstream;
        }

        /// <summary>
        /// Tries dummy0.txt through dummy9.txt and returns the first one that opens. Returns null
        /// if all ten fail, and the caller owns the stream.
        /// </summary>
        public static Stream GetDummyStream()
        {
            IsolatedStorageFileStream soundstream;
            for (int i = 0; i < 10; ++i)
            {
                try
                {
                    soundstream = Recording.storage.OpenFile(String.Format("dummy{0}.txt", i), FileMode.OpenOrCreate);
                }
                catch (Exception)
                {
                    continue;
                }
                return soundstream;
            }
            return null;
        }

        /// <summary>
        /// Conversion needs both streams open. On success, SoundFileName points at the AAC file,
        /// Space is the AAC length, and IsProcessed is set. These changes are not written to the
        /// ".rec" file here; SaveToFile persists them. Any exception is swallowed and leaves the
        /// recording's fields unchanged.
        /// </summary>
        public void ProcessRecording()
        {
            string origfilename = SoundFileName;
            bool fulfilled = false;
            try
            {
                using (IsolatedStorageFileStream soundstream = GetStreamForRead())
                using (IsolatedStorageFileStream aacStream = GetStreamForWrite())
                {
                    if (soundstream != null && aacStream != null)
                    {
                        // Audio frames are read until ReadAudioFrame returns null. Each frame's
                        // body is written as an AAC chunk with its timestamp.
                        Mp4Reader mp4 = new Mp4Reader(soundstream);
                        AACWriter writer = new AACWriter(aacStream);
                        ITag tag = null;
                        while ((tag = mp4.ReadAudioFrame()) != null)
                        {
                            writer.WriteChunk(tag.Body, tag.BodySize, 0, (uint)tag.Timestamp);
                        }
                        aacStream.Flush();

                        // Read after Flush so the length includes all written chunks.
                        SpaceTime.Space = aacStream.Length;
                        SoundFileName = origfilename.Replace(".mp4", "-sound.aac");
                        IsProcessed = true;
                        fulfilled = true;
                    }
                    else
                    {
                        if (soundstream != null)
                            soundstream.Close();
                        if (aacStream != null)
                            aacStream.Close();
                    }
                }
            }
            catch (Exception)
            {
            }
            // The original MP4 is deleted only after a full conversion. A failed delete is
            // ignored.
            if (fulfilled)
            {
                try
                {
                    Recording.storage.DeleteFile(origfilename);
                }
                catch (Exception)
                {
                }
                Settings.CleanStorageRoot2(0);
            }
        }

        public void UpdateUI()
        {
            if (PropertyChanged != null)
            {
                // Raises the description change on whatever thread calls it, unlike the setters
                // above.
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs("TitleAndDescription"));
            }
        }
        public string GetSkydriveName()
        {
            // Maps the sound name back to an ".mp4" name. For example, x-sound.aac becomes
            // x-sound.mp4.
            return this.SoundFileName.Replace(".aac", ".mp4");
        }
    }
}
