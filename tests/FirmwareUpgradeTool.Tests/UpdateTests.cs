/*
 * Tests that an inactive AdapterItem is never compatible, and how ProgressDialogModel derives its
 * count text and bar value and calls its close callback.
 */
using Converters;
using Xunit;

public class UpdateTests
{
    [Fact]
    public void InactiveStationIsNeverCompatible()
    {
        TestData.LoadConfig();
        var entry = new AdapterItem();
        entry.SetInfo(new StationViewModel { FirmwareVersion = "9.10" });
        // Marked inactive, the entry reports incompatible even against a version.
        entry.SetIsActive(false);

        Assert.False(entry.IsCompatible("9.20"));
    }

    [Fact]
    public void ProgressShowsCountAndRoundedDownPercentage()
    {
        var model = new ProgressDialogModel { TotalCount = 9 };

        // 7 of 9 is 77.7 percent, which the bar shows as 77, and the text is "processed/total".
        model.ProcessedCount = 7;

        Assert.Equal("7/9", model.Percentage);
        Assert.Equal(77, model.ProgressBarValue);
    }

    [Fact]
    public void ProgressWithoutATotalChangesNothing()
    {
        var model = new ProgressDialogModel();

        // With TotalCount never set, the text stays null and the bar stays at 0.
        model.ProcessedCount = 3;

        Assert.Null(model.Percentage);
        Assert.Equal(0, model.ProgressBarValue);
    }

    [Fact]
    public void AllowingCloseCallsTheCloseCallback()
    {
        var closed = 0;
        var model = new ProgressDialogModel { OnCanCloseDialogChanged = () => closed++ };

        // Setting CanCloseDialog to true runs the callback exactly once.
        model.CanCloseDialog = true;

        Assert.Equal(1, closed);
    }
}
