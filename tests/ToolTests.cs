/*
 * PlayerScreenshot writes a PNG of each Player-reward achievement item into Resources/UI/Ball, one
 * per frame. The test checks the write order, the file count and the image size.
 * EnvironmentScreenshot writes nothing.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class ToolTests
{
    [Fact]
    public void ScreenshotScenesWriteOneScreenSizedPngPerItemAFrame()
    {
        Scene.Load("PlayerScreenshot");
        var dir = Path.Combine(Application.dataPath, "Resources", "UI", "Ball");
        var ids = Constant.GetAchievementDataList().Where(a => a.rewardType == Constant.AchievementRewardType.Player).Select(a => a.itemId).ToList();

        Engine.Frame();
        // After one frame only the first id's file exists; ids.Count − 1 more frames write the
        // rest.
        Assert.Equal(new[] { ids[0] + ".png" }, Directory.GetFiles(dir).Select(Path.GetFileName));
        for (int i = 1; i < ids.Count; i++) Engine.Frame();

        Assert.Equal(ids.Count, Directory.GetFiles(dir).Length);
        foreach (var id in ids)
        {
            var png = File.ReadAllBytes(Path.Combine(dir, id + ".png"));
            Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
            // IHDR follows the 8-byte signature and a 4-byte chunk length. It holds the big-endian
            // width at offset 16 and height at 20, here 640 × 1136.
            Assert.Equal("IHDR", Encoding.ASCII.GetString(png, 12, 4));
            Assert.Equal(640, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)));
            Assert.Equal(1136, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)));
        }
        // The last id, 214, is a 2xx ball: player2 alone shows, in material Player214.
        Assert.Equal(new[] { false, true, false, false }, Enumerable.Range(1, 4).Select(i => Host.Find("Player" + i).activeSelf));
        Assert.Equal("Player214", Host.Find("Player2").GetComponent<MeshRenderer>().material.name);

        // The shipped switches list no Environment rows, so that tool runs and writes nothing.
        Scene.Load("EnvironmentScreenshot");
        for (int i = 0; i < 3; i++) Engine.Frame();
        Assert.Empty(Directory.GetFiles(Path.Combine(Application.dataPath, "Resources", "UI", "Environment")));
    }
}
