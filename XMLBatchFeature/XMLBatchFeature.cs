/*
 * Maps five numbered choices to display text and, through the nested OptionBools, turns a chosen
 * number into three flags: make a batch file, make a feature file, and give the batch empty input.
 * The dictionary keys and the switch cases both use the numbers 1 to 5, so adding or changing a
 * choice means editing both places.
 */
using System.Collections.Generic;

namespace XMLBatchFeature {

    public class CreateBatchOptions {
        private Dictionary<int, string> _Options;
        public CreateBatchOptions() {
            _Options = new Dictionary<int, string>();
            _Options.Add(1, "Batch file.");
            _Options.Add(2, "Feature file.");
            _Options.Add(3, "Batch, empty input.");
            _Options.Add(4, "Batch + Feature file.");
            _Options.Add(5, "Batch, empty input + Feature file.");
        }

        /// <summary>
        /// Returns the field itself, so changes a caller makes show up in later calls.
        /// </summary>
        public Dictionary<int, string> GetOptions() {
            return _Options;
        }


        public class OptionBools {
            public readonly bool BatchFile;
            public readonly bool FeatureFile;
            public readonly bool EmptyInput;

            /// <summary>
            /// Any number outside 1 to 5 sets all three flags false; for example, 4 gives BatchFile
            /// and FeatureFile true and EmptyInput false.
            /// </summary>
            public OptionBools(int option) {
                switch (option) {
                    case 1:
                        BatchFile = true;
                        FeatureFile = false;
                        EmptyInput = false;
                        break;
                    case 2:
                        BatchFile = false;
                        FeatureFile = true;
                        EmptyInput = false;
                        break;
                    case 3:
                        BatchFile = true;
                        FeatureFile = false;
                        EmptyInput = true;
                        break;
                    case 4:
                        BatchFile = true;
                        FeatureFile = true;
                        EmptyInput = false;
                        break;
                    case 5:
                        BatchFile = true;
                        FeatureFile = true;
                        EmptyInput = true;
                        break;
                    default:
                        BatchFile = false;
                        FeatureFile = false;
                        EmptyInput = false;
                        break;
                }
            }
        }
        
    }

}
