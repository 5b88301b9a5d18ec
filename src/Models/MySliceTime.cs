/*
 * Pairs a display label with an interval value in seconds, and exposes a shared list of five fixed
 * choices: 10, 30, 60, 120 and 300.
 */
using System.Collections.Generic;

namespace EvvaRo.Models;

public sealed class MySliceTime
{
    public string 説明 { get; set; }

    public int 値 { get; set; }

    public static List<MySliceTime> PredefinedTimes { get; } = new()
    {
        new MySliceTime { 説明 = "10秒間隔", 値 = 10 },
        new MySliceTime { 説明 = "30秒間隔", 値 = 30 },
        new MySliceTime { 説明 = "１分間隔", 値 = 60 },
        new MySliceTime { 説明 = "２分間隔", 値 = 120 },
        new MySliceTime { 説明 = "５分間隔", 値 = 300 },
    };
}
