using System.Collections.Generic;



namespace PRIVITIA.Welfare.Common.DataEncoding

{
    public class HashCodeHelper

    {

        // The original idea comes from http://stackoverflow.com/questions/263400/what-is-the-best-algorithm-for-an-overridden-system-object-gethashcode

        public static int GetHashCode(List<object> objects)

        {

            unchecked

            {

                int hash = 17;



                foreach (var obj in objects)

                {

                    hash = hash * 23 + (obj?.GetHashCode() ?? 0); // use the nullcoalescing operator ?? to convert null into 0

                }



                return hash;

            }

        }

    }

}
