/*
 * Keeps one Save object in memory and mirrors it to Plugins/SanAndreasTrashMaster/Save/Save.xml.
 * LoadSave must run first: it reads the file into _save and copies its values into Globals, or it
 * builds and writes a default save. UpdateSave then starts a fiber that copies Globals back into
 * _save every two seconds and adds two seconds of play time. StartAutoSave writes _save to disk at
 * the configured interval until StopAutoSave. All members are static, so the whole plugin shares
 * this one save.
 */
using Rage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using San_Andreas_TrashMaster.Bases;
using San_Andreas_TrashMaster.Enums;
using San_Andreas_TrashMaster.Util;

namespace San_Andreas_TrashMaster
{
    public class Save
    {
        public TimePlayed TimePlayed = new TimePlayed();
        public float Money = 0;
        public int PlayedTimesAsDriver = 0;
        public int PlayedTimesAsPicker = 0;

        /// <summary>
        /// Null until LoadSave builds a default save, which holds the default base's name; a loaded
        /// file supplies its own list.
        /// </summary>
        public List<string> OwnedBases = null;

        public TruckSettings TruckSettings = null;
    }

    public class SaveFunct
    {
        /// <summary>
        /// Running play time; UpdateSave adds to it and splits it back into the TimePlayed fields.
        /// </summary>
        private static TimeSpan _timeSpan = new TimeSpan();
        private static Save _save;
        private static bool _isAutoSaveOn;

        public static Save SaveInstance
        {
            get { return _save; }
        }

        public static void LoadSave()
        {
            try
            {
                if (!Directory.Exists("Plugins/SanAndreasTrashMaster/Save"))
                    Directory.CreateDirectory("Plugins/SanAndreasTrashMaster/Save");

                // Only an exact Save.xml can match, so FirstOrDefault is either that path or null,
                // and File.Exists returns false for null.
                List<string> saveFiles = Directory.GetFiles("Plugins/SanAndreasTrashMaster/Save", "Save.xml").ToList();
                if (File.Exists(saveFiles.FirstOrDefault()))
                {
                    // The name is relative to the parser's root folder and resolves to the same
                    // Save.xml.
                    _save = XMLParser.LoadFromXML<Save>("Save/" + Path.GetFileNameWithoutExtension(saveFiles.FirstOrDefault()));

                    Globals.Money = _save.Money;
                    Globals.TimesAsDriver = _save.PlayedTimesAsDriver;
                    Globals.TimesAsPicker = _save.PlayedTimesAsPicker;
                    Globals.TruckSettings = _save.TruckSettings; 

                    // A loaded save with no TimePlayed element keeps the zero time it starts with.
                    _timeSpan = new TimeSpan(_save.TimePlayed.Days, _save.TimePlayed.Hours, _save.TimePlayed.Minutes, _save.TimePlayed.Seconds, 0);
                }
                else
                {
                    Game.DisplayNotification("~g~San Andreas TrashMaster: Save doesn't exists, creating new save");
                    Logger.LogTrivial("Creating default save");

                    _save = new Save();

                    Globals.Money = 0f;
                    Globals.TimesAsDriver = 0;
                    Globals.TimesAsPicker = 0;
                    _timeSpan = new TimeSpan();


                    _save.TimePlayed = new TimePlayed();
                    _save.OwnedBases = new List<string>();
                    _save.OwnedBases.Add(Base.DefaultBase.Name);

                    Globals.TruckSettings = new TruckSettings() { Color = EPaint.Worn_Dark_Blue, SpeedUpgrade = ESpeedUpgrades.Stock };
                    _save.TruckSettings = Globals.TruckSettings;

                    // Writes the new default save at once so the next LoadSave finds it.
                    Save();
                }

                Logger.LogTrivial("Save loaded");
            }
            catch (Exception ex)
            {
                Game.DisplayNotification("~r~San Andreas TrashMaster: Error loading save");
                Logger.LogTrivial(ex.Message + ":  " + ex.StackTrace);
                // Without a save nothing can run, and the unreadable file is left as it is.
                Game.UnloadActivePlugin();
            }
        }

        public static void StartAutoSave()
        {
            _isAutoSaveOn = true;

            GameFiber.StartNew(delegate ()
            {
                while (_isAutoSaveOn)
                {
                    // The setting is in seconds, so 300 sleeps 300000 ms. A fiber already asleep
                    // still saves once when it wakes, before it sees the flag cleared.
                    GameFiber.Sleep(Globals.Settings.AutoSaveWaitTime * 1000);
                    Save();
                    GameFiber.Yield();
                }
            });
        }
        public static void StopAutoSave()
        {
            _isAutoSaveOn = false;
            // Saves at once rather than waiting for the fiber's next interval.
            Save();
        }

        /// <summary>
        /// Writes the in-memory _save, so values reach disk only after UpdateSave has copied them
        /// from Globals. Errors are shown and logged, not rethrown.
        /// </summary>
        public static void Save()
        {
            if (!Directory.Exists("Plugins/SanAndreasTrashMaster/Save"))
                Directory.CreateDirectory("Plugins/SanAndreasTrashMaster/Save");

            try
            {
                Logger.LogTrivial("Saving");
                if (File.Exists("Plugins/SanAndreasTrashMaster/Save/Save.xml"))
                {
                    File.Delete("Plugins/SanAndreasTrashMaster/Save/Save.xml");
                    XMLParser.SaveToXML<Save>(_save, "Save/Save");
                }
                else if (!File.Exists("Plugins/SanAndreasTrashMaster/Save/Save.xml"))
                {
                    XMLParser.SaveToXML<Save>(_save, "Save/Save");
                }
            }
            catch (Exception ex)
            {
                Game.DisplayNotification("~r~San Andreas TrashMaster: Error saving game");
                Logger.LogTrivial(ex.Message + ":  " + ex.StackTrace);
            }
        }

        public static void UpdateSave()
        {
            GameFiber.StartNew(delegate ()
            {
                // Never stops and reads _save on each pass, so it needs LoadSave to have set _save
                // first.
                while (true)
                {
                    GameFiber.Sleep(2000);

                    _save.Money = Globals.Money;

                    // Play time grows by exactly the sleep length on each pass rather than by
                    // measured time.
                    _timeSpan = _timeSpan.Add(new TimeSpan(0, 0, 2));
                    // TimeSpan keeps the parts normalized: 23:59:58 plus 2 seconds gives Days 1,
                    // Hours 0, Minutes 0, Seconds 0.
                    _save.TimePlayed.Days = _timeSpan.Days;
                    _save.TimePlayed.Hours = _timeSpan.Hours;
                    _save.TimePlayed.Minutes = _timeSpan.Minutes;
                    _save.TimePlayed.Seconds = _timeSpan.Seconds;

                    _save.PlayedTimesAsDriver = Globals.TimesAsDriver;
                    _save.PlayedTimesAsPicker = Globals.TimesAsPicker;

                    _save.TruckSettings = Globals.TruckSettings;

                    GameFiber.Yield();
                }
            });
        }
    }

    public class TimePlayed
    {
        public int Days;
        public int Hours;
        public int Minutes;
        public int Seconds;

        public override string ToString()
        {
            string seconds = Seconds.ToString();
            string minutes = Minutes.ToString();
            // Days are folded into hours, so Days 1 and Hours 3 print as 27.
            string hours = (Hours + Days * 24).ToString();

            // Counts digits with Log10: Seconds 7 gives floor(1.85) = 1 and becomes 07, while 42
            // gives 2 and stays as it is. For 0, Log10 is negative infinity, so the next line pads
            // it to 00 instead.
            if (Math.Floor(Math.Log10(Seconds) + 1) == 1) seconds = "0" + seconds;
            if (seconds == "0") seconds = "00";

            if (Math.Floor(Math.Log10(Minutes) + 1) == 1) minutes = "0" + minutes;
            if (minutes == "0") minutes = "00";
            if (Math.Floor(Math.Log10(Hours + Days * 24) + 1) == 1) hours = "0" + hours;
            if (hours == "0") hours = "00";

            return $"{hours}:{minutes}:{seconds}";
        }
    }

    public class TruckSettings
    {
        public EPaint Color;
        public ESpeedUpgrades SpeedUpgrade;
    }
}
