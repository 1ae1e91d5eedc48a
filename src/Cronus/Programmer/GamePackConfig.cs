/*
 * Immutable descriptions of gamepack configuration settings. A shared base holds an id, a name and
 * an options number. Two concrete kinds build on it: a numeric range with a default, bounds and a
 * step, and a multiple choice with numbered labels. Every field is readonly and set once by a
 * constructor.
 */
using System.Collections.Generic;

namespace Cronus.Programmer
{
    public abstract class GamePackConfig
    {
        public readonly int Id;
        public readonly string Name;
        public readonly int Options;

        protected GamePackConfig(int id, string name, int options)
        {
            Id = id;
            Name = name;
            Options = options;
        }
    }

    public class GamePackConfigRange : GamePackConfig
    {
        public readonly int DefaultValue;
        public readonly int MaximumValue;
        public readonly int MinimumValue;
        public readonly int Step;

        public GamePackConfigRange(int id, string name, int options, int defaultValue, int minimumValue,
            int maximumValue, int step) : base(id, name, options)
        {
            DefaultValue = defaultValue;
            MinimumValue = minimumValue;
            MaximumValue = maximumValue;
            Step = step;
        }
    }

    public class GamePackConfigMultiChoice : GamePackConfig
    {
        /// <summary>
        /// Each pair maps a choice number to its label, and the array is stored exactly as passed
        /// in.
        /// </summary>
        public readonly KeyValuePair<int, string>[] OptionsList;

        public GamePackConfigMultiChoice(int id, string name, int options, KeyValuePair<int, string>[] optlist) : base(
            id, name, options)
        {
            OptionsList = optlist;
        }
    }
}
