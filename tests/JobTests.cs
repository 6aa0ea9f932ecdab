using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class JobTests : Play
{
    [Fact]
    public void PlayAndClear()
    {
        OpenStage(1, 1);
        Clear(1, 1);
        Run("wait 1");
        Assert.True(Find<SpriteRenderer>("screenshot").enabled, Log);
        Assert.Equal(3, PlayerPrefs.GetInt("LEVEL_1_1_KEY"));
    }
}
