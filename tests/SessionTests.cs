/*
 * Plays a whole session from the main menu into the first room and checks its log lines and the
 * saved file.
 */
using Xunit;

public class SessionTests : World
{
    [Fact]
    public void NewGameFromTheMenuThenThePencilDestroysTheFirstRoomsBlackboard()
    {
        var lines = Session.Play(Folder);
        Assert.Contains("Pencil hit, blackboard health: 0", lines);
        Assert.Contains("Blackboard destroyed", lines);
        Assert.Contains("HUD enemy count: - 0", lines);
        Assert.Equal("2", SavedLines[12]);
    }
}
