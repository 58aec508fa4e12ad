/*
 * Checks that a parser failure is logged as an error and that ConsoleService drops levels below
 * its minimum.
 */
using System;
using BarcodeScanner.Parser;
using Dortario.Utils.Logger;
using Dortario.Utils.Logger.Service;
using UnityEngine;
using Xunit;

public class LoggerTests
{
    [Fact]
    public void ParserErrorGoesThroughLogToConsoleAsError()
    {
        // Three colours for a 10 by 10 image make the pixel loop read past the array; Decode gives
        // null and the logged line names the exception.
        var output = Host.Capture(() => Assert.Null(new ZXingParser().Decode(new Color32[3], 10, 10)));
        Assert.StartsWith("Error: System.IndexOutOfRangeException", output);
    }

    [Fact]
    public void LevelsBelowTheMinimumAreDropped()
    {
        var service = new ConsoleService(LogLevel.Warning);
        var output = Host.Capture(() =>
        {
            service.AddLog(LogLevel.Info, "quiet");
            service.AddLog(LogLevel.Warning, "loud");
        });
        Assert.Equal("Warning: loud" + Environment.NewLine, output);
    }
}
