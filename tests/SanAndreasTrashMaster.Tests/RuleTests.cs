/*
 * Unit tests for rules the job flow does not reach: how time played is formatted, how colours are
 * built, how routes are looked up by name, where a stop places its bags, how a missing XML file
 * fails and how a save file loads. Most tests build objects directly and check their result. The
 * route test overwrites the shared static Globals.Routes. The save test writes files into a
 * GameFolder, runs scripted commands and matches the captured output text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Rage;
using San_Andreas_TrashMaster;
using San_Andreas_TrashMaster.Routes;
using Xunit;
using static SanAndreasTrashMaster.Tests.GameFolder;

namespace SanAndreasTrashMaster.Tests
{
    /// <summary>
    /// The rules the jobs rest on that the job tests do not reach.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void TimePlayedFoldsDaysIntoHoursAndPadsEachPartToTwoDigits()
        {
            // One day plus 3 hours folds into 27 hours, and 5 minutes is padded to 05.
            Assert.Equal("27:05:00", new TimePlayed { Days = 1, Hours = 3, Minutes = 5, Seconds = 0 }.ToString());
            Assert.Equal("00:00:00", new TimePlayed().ToString());
            Assert.Equal("10:10:10", new TimePlayed { Hours = 10, Minutes = 10, Seconds = 10 }.ToString());
        }

        [Fact]
        public void ColorValuesKeepTheGivenAlphaAndRejectComponentsOutOfRange()
        {
            // The colour's own alpha of 20 is replaced by 185, while its black RGB stays.
            Assert.Equal(Color.FromArgb(185, 0, 0, 0), new ColorValues(185, Color.FromArgb(20, Color.Black)).ToColor());
            Assert.Equal(Color.FromArgb(185, 0, 119, 255), new ColorValues(185, 0, 119, 255).ToColor());
            // 256 lies outside the 0 to 255 range of a colour component, so ToColor throws.
            Assert.Throws<ArgumentException>(() => new ColorValues(256, 0, 0, 0).ToColor());
        }

        [Fact]
        public void RouteLookupIgnoresCaseAndFallsBackToTheFirstRoute()
        {
            Route first = NewRoute("Default route"), second = NewRoute("Custom route 1");
            // This replaces shared static state that other code reads.
            Globals.Routes = new List<Route> { first, second };
            Assert.Same(second, Route.GetRouteFromNameProperty("CUSTOM ROUTE 1"));
            // An unknown name falls back to the first route instead of returning null.
            Assert.Same(first, Route.GetRouteFromNameProperty("No such route"));
            Globals.Routes = new List<Route>();
            // With an empty list there is no first route, so the lookup returns null.
            Assert.Null(Route.GetRouteFromNameProperty("Default route"));
        }

        [Fact]
        public void StopSplitsItsBagsBetweenTheTwoCollectorsNearTheSpawnPointsAndCleansThemUp()
        {
            var points = new List<Vector3> { new Vector3(10f, 10f, 0f), new Vector3(30f, 10f, 0f) };
            // Each of the 20 rounds builds a fresh stop and checks the same rules.
            for (int i = 0; i < 20; i++)
            {
                var stop = new Stop(new StopBase { BlipPosition = new Vector3(20f, 0f, 0f), TrashBagsSpawnPosition = points });
                stop.Create();
                List<Rage.Object> bags = stop.TrashBags1.Concat(stop.TrashBags2).ToList();
                Assert.Equal(bags.Count, bags.Distinct().Count());
                Assert.Equal(bags.Count, stop.TrashBagsBlips.Count);
                // With two spawn points a stop holds at most 6 bags, and it may hold none.
                Assert.InRange(bags.Count, 0, 3 * points.Count);
                // Every bag must lie within 0.575 of at least one spawn point.
                Assert.All(bags, bag => Assert.True(points.Min(p => Vector3.Distance(p, bag.Position)) <= 0.575f));
                Assert.True(stop.Blip.Exists());

                stop.CleanUp();
                // CleanUp must delete every bag, every bag blip and the stop's own blip.
                Assert.DoesNotContain(bags, bag => bag.Exists());
                Assert.DoesNotContain(stop.TrashBagsBlips, blip => blip.Exists());
                Assert.False(stop.Blip.Exists());
            }
        }

        [Fact]
        public void XmlParserThrowsForAMissingFile()
        {
            // A new GUID names a file that is not there, and ThrowsAny also accepts IOException
            // subtypes such as FileNotFoundException.
            Assert.ThrowsAny<IOException>(() => XMLParser.LoadFromXML<RouteBase>("Routes/" + Guid.NewGuid()));
        }

        [Fact]
        public void SaveWithoutTimePlayedLoadsWithNoTimePlayedAndAMalformedSaveUnloadsThePluginAndStaysAsItIs()
        {
            using (var game = new GameFolder())
            {
                game.Write("Save/Save.xml", "<Save><Money>42</Money><OwnedBases><string>Recycling Salvage &amp; Strap</string></OwnedBases>" +
                    "<TruckSettings><Color>Worn_Dark_Blue</Color><SpeedUpgrade>Stock</SpeedUpgrade></TruckSettings></Save>");
                string output = game.Run(OnDuty.Concat(new[] { "key LControlKey", "wait 100" }).ToArray());
                Assert.DoesNotContain("Error loading save", output);
                // With no TimePlayed element, time played starts at 00:00.
                Assert.Contains("[screen]\n  TRASHMASTER STATS\n  Money:  ~g~42$\n  Time played:  ~y~00:00:", output);

                // 4x2 is not a number, so the save is malformed.
                game.Write("Save/Save.xml", "<Save><Money>4x2</Money></Save>");
                output = game.Run("console TrashMasterGoOnDuty");
                Assert.Contains("[notification] ~r~San Andreas TrashMaster: Error loading save", output);
                Assert.Contains("[host] plugin unloaded", output);
                // A failed load leaves the save file untouched.
                Assert.Equal("<Save><Money>4x2</Money></Save>", game.Read("Save/Save.xml"));
            }
        }

        /// <summary>
        /// Builds a named route with an empty stop list.
        /// </summary>
        private static Route NewRoute(string name)
        {
            return new Route(new RouteBase { Name = name, Stops = new List<StopBase>() });
        }
    }
}
