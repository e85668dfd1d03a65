using System;

namespace GeneralControls.TreeHandler
{
    //
    // For every  TVI access to the type of TVI and the ID is to be implement by the user
    //
    public class tviMeta
    {
        public int Level { get; set; }
        public string ID { get; set; }

        public tviMeta()
        {
            Level = 0;
            ID = "root";
        }

        public tviMeta(Object category,string ID)
        {
            int lvl = -1;

            // Only enum values set Level, and anything else gives -1, a plain int included. The
            // cast needs an int-based enum.
            if (category.GetType().BaseType.Equals(typeof(Enum)))
            {
                lvl = (int)category;
            }

            Level = lvl;
            this.ID = ID;
        }
    }
}
