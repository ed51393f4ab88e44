using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

public class CoreTests
{
    public class TestConfig : FConfigCore
    {
        public static int Count = 1;
        public static string Title = "none";
        protected static float mSpeed = 1.0f;
        public static float Speed { get { return mSpeed; } set { mSpeed = value; } }
    }

    public static class TestCommands
    {
        public static int Total;

        [ConsoleCommand("Add")]
        public static void Add(int a, int b = 10)
        {
            Total += a + b;
        }
    }

    [Fact]
    public void ConfigLinesSetStaticMembers()
    {
        FConfigSystem.AddClass(typeof(TestConfig));
        FConfigSystem.ProcessString("# comment\ncount = 7\r\nTitle=Two words\nSpeed=2.5\nDynamicFonts=true\nCount=x\nNoSuchKey=1\nnot a setting");

        Assert.Equal(7, TestConfig.Count);
        Assert.Equal("Two words", TestConfig.Title);
        Assert.Equal(2.5f, TestConfig.Speed);
        Assert.True(FConfigCore.DynamicFonts);
        FConfigCore.DynamicFonts = false;
    }

    [Fact]
    public void ConsoleRunsCommandsAndReportsBadOnes()
    {
        List<string> errors = new List<string>();
        Action<string> onError = e => errors.Add(e);
        FConsoleCore.Add(typeof(TestCommands));
        FConsoleCore.ErrorEvent += onError;
        try
        {
            TestCommands.Total = 0;
            FConsoleCore.Execute("add 2 3\n// comment\nAdd 1\nNoSuch 1\nAdd x 1\nAdd 1 2 3", false);
        }
        finally
        {
            FConsoleCore.ErrorEvent -= onError;
        }

        Assert.Equal(16, TestCommands.Total);
        Assert.Equal(3, errors.Count);
        Assert.StartsWith("Unknown command: NoSuch", errors[0]);
    }

    [Fact]
    public void SaveFileRoundTripsAndDetectsEdits()
    {
        string path = Path.Combine(Path.GetTempPath(), "CoreTests-" + Guid.NewGuid() + ".xml");
        int badHashes = 0;
        Action onBadHash = () => badHashes++;
        FSaveFile.BadHashEvent += onBadHash;
        try
        {
            XmlElement root = FCoreUtil.CreateXmlDoc("Save", "Version", 3);
            root.AddChild("Volume", 0.5f);
            root.AddChild("When", new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc));
            new FSaveFile(path, true, true, true, true, true).Save(root);

            FSaveFile loaded = new FSaveFile(path, true, true, true, true, true);
            loaded.Load();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(loaded.DataAsUTF8String);
            XmlElement read = doc.DocumentElement;
            Assert.Equal(3, read.GetAttrib("Version", 0));
            Assert.Equal(0.5f, read.GetChildValue("Volume", 0.0f));
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), read.GetChildValue("When", DateTime.MinValue, DateTimeKind.Utc));
            Assert.Equal(0, badHashes);

            new FSaveFile(path, true, false, false, true, true).Save(loaded.DataAsUTF8String.Replace("0.5", "1"));
            loaded.Load();
            Assert.Equal(1, badHashes);

            loaded.Delete();
            loaded.Load();
            Assert.Null(loaded.DataAsUTF8String);
        }
        finally
        {
            FSaveFile.BadHashEvent -= onBadHash;
        }
    }

    [Fact]
    public void NodeActionsRunInSequenceAndComplete()
    {
        FNode node = new FNode("Actions");
        node.Alpha = 0.0f;
        List<string> calls = new List<string>();
        FEntityActionSequence sequence = new FEntityActionSequence(
            new FEntityActionTweenPropertyToFloat(1.0f, "Alpha", 1.0f),
            new FEntityActionCallMethod(() => calls.Add("faded")),
            new FEntityActionRepeat(2, new FEntityActionSequence(
                new FEntityActionDelay(0.5f),
                new FEntityActionTweenPropertyByFloat(0.0f, "x", 10.0f))),
            new FEntityActionCallMethod(() => calls.Add("done")));

        Assert.False(sequence.Update(node, 0.5f));
        Assert.Equal(0.5f, node.Alpha, 3);
        Assert.False(sequence.Update(node, 0.5f));
        Assert.Equal(1.0f, node.Alpha);
        Assert.Equal(new[] { "faded" }, calls);
        Assert.False(sequence.Update(node, 0.5f));
        Assert.Equal(10.0f, node.x);
        Assert.True(sequence.Update(node, 0.5f));
        Assert.Equal(20.0f, node.x);
        Assert.Equal(new[] { "faded", "done" }, calls);

        node.AddAction(new FEntityActionSequence(
            new FEntityActionTweenPropertyToVector2(2.0f, "Position", new Vector2(5.0f, 6.0f)),
            new FEntityActionTweenPropertyToFloat(1.0f, "NoSuchProperty", 1.0f),
            new FEntityActionCallMethod(() => calls.Add("stopped"))));
        node.StopAllActions(true);
        Assert.Equal(new Vector2(5.0f, 6.0f), node.Position);
        Assert.Equal("stopped", calls[2]);
    }
}
