/*
 * Checks the achievement rules against a freshly reset save. Play count and crystal count decide
 * which rows clear, and each clear is reported once. Progress text and rate follow the crystal
 * count, and the new-achievement flag drops once the shop-checked time is updated.
 */
using System.Linq;
using Xunit;

public class AchievementTests
{
    public AchievementTests() => Fresh.Reset();

    [Fact]
    public void UpdateClearsExactlyTheRowsWhoseThresholdIsReachedOnce()
    {
        for (int i = 0; i < 3; i++) UserDataUtil.IncrementPlayCount();
        UserDataUtil.SetCrystalNum(14);

        var cleared = AchievementUtil.UpdateAchievement().Select(a => a.id).ToList();

        // 3 games clears 21 (param 3); 14 gems clears 11 (param 5) but not 12 (param 15); id 1 starts cleared.
        Assert.Equal(new[] { 21, 11 }, cleared);
        // With nothing new reached, a second update returns no rows.
        Assert.Empty(AchievementUtil.UpdateAchievement());
        Assert.True(AchievementUtil.HasNew());
        Assert.Equal("14/15", AchievementUtil.GetProgress(12));
        Assert.Equal(14f / 15f, AchievementUtil.GetProgressRate(12), 4);

        UserDataUtil.UpdateShopCheckedAt();
        Assert.False(AchievementUtil.HasNew());
    }
}
