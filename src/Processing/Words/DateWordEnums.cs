/*
 * Defines two enums, one grading a date word's confidence and one naming its kind, each with None
 * as zero.
 */
namespace DateExtractor.Processing.Words
{
    public enum DateWordConfidence
    {
        None = 0,
        Maybe = 1,
        Definite = 2
    }

    public enum DateWordType
    {
        None = 0,
        DayOfWeek = 1,
        Month = 2,
        Day = 3,
        Year = 4,
        Time = 5,
        TimeAmPm = 6
    }
}
