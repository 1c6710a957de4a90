/*
 * Plain data holder for one objective's summary entry: its texts plus main, completed and hidden
 * flags.
 */
namespace tactical.gamemode.sniper {
    public class SummaryScreenInfo
    {
        public string objectiveText { get; set; }
        public string failureText { get; set; }
        public bool isMainObjective { get; set; }
        public bool isCompleted { get; set; }
        public bool isHidden { get; set; }
    }
}
