/*
 * Builds a fixed top-left panel with a title and four stat lines. Its colors come from
 * Globals.Settings at construction. Each Draw refreshes the captions from SaveFunct.SaveInstance
 * before drawing. The values shown are the saved copy, which UpdateSave refreshes every two
 * seconds, so they can trail Globals by that much.
 */
using System.Drawing;

using RAGENativeUI;
using RAGENativeUI.Elements;

namespace San_Andreas_TrashMaster
{
    public class Stats
    {
        public ResText Title;
        public ResText MoneyText;
        public ResText TimePlayedText;
        public ResText PlayedTimesAsDriverText;
        public ResText PlayedTimesAsPickerText;

        public ResRectangle TitleBackground;
        public ResRectangle TextBackground;

        /// <summary>
        /// Vertical step between lines: rows sit at y 30 + 40 * n, that is 70, 110, 150 and 190.
        /// </summary>
        private int _separation = 40;


        public Stats()
        {
            // Colors are read once here, so later changes to Globals.Settings do not reach an
            // existing panel.
            Title = new ResText("TRASHMASTER STATS", new Point(5, 5), 0.90f,
                Globals.Settings.TitleColor, Common.EFont.HouseScript, ResText.Alignment.Left);
            MoneyText = new ResText("", new Point(5, 30 + _separation * 1), 0.65f,
                Globals.Settings.TextColor, Common.EFont.ChaletComprimeCologne, ResText.Alignment.Left);
            TimePlayedText = new ResText("", new Point(5, 30 + _separation * 2), 0.65f,
                Globals.Settings.TextColor, Common.EFont.ChaletComprimeCologne, ResText.Alignment.Left);
            PlayedTimesAsDriverText = new ResText("", new Point(5, 30 + _separation * 3), 0.65f,
                Globals.Settings.TextColor, Common.EFont.ChaletComprimeCologne, ResText.Alignment.Left);
            PlayedTimesAsPickerText = new ResText("", new Point(5, 30 + _separation * 4), 0.65f,
                Globals.Settings.TextColor, Common.EFont.ChaletComprimeCologne, ResText.Alignment.Left);

            // The title band covers y 0 to 65 and the text band 65 to 245, beneath the rows.
            TitleBackground = new ResRectangle(new Point(0, 0), new Size(415, 65), Globals.Settings.TitleBackgroundColor);
            TextBackground = new ResRectangle(new Point(0, 65), new Size(415, 180), Globals.Settings.TextBackgroundColor);
        }
        public void Draw()
        {
            // Needs SaveFunct.LoadSave to have run, since SaveInstance is null before that.
            MoneyText.Caption = "Money:  ~g~" + SaveFunct.SaveInstance.Money + "$";
            TimePlayedText.Caption = "Time played:  ~y~" + SaveFunct.SaveInstance.TimePlayed.ToString();
            PlayedTimesAsDriverText.Caption = "Played times as driver:  ~y~" + SaveFunct.SaveInstance.PlayedTimesAsDriver;
            PlayedTimesAsPickerText.Caption = "Played times as picker:  ~y~" + SaveFunct.SaveInstance.PlayedTimesAsPicker;

            // Backgrounds come first so the text drawn after them shows on top.
            TitleBackground.Draw();
            TextBackground.Draw();

            Title.Draw();
            MoneyText.Draw();
            TimePlayedText.Draw();
            PlayedTimesAsDriverText.Draw();
            PlayedTimesAsPickerText.Draw();
        }
    }
}
