/*
 * Maps the integer codes 1 to 4 onto the four first picto values (1 Equipement, 2 Mobilité, 3
 * Logement, 4 Economie), with any other code falling back to Logement.
 */
using System;
using Veldedor.Core.Model;

namespace Veldedor.Core.Helpers
{
    public class IntToEPoiPicto
    {
        public static EPoiPicto Convert(int value)
        {
            switch (value)
            {
                case 3:
                    return EPoiPicto.Logement;
                case 2:
                    return EPoiPicto.Mobilité;
                case 4:
                    return EPoiPicto.Economie;
                case 1:
                    return EPoiPicto.Equipement;
                // Zero, negative and out-of-range codes all give Logement, the same result as code
                // 3, so an unknown code cannot be told apart from 3 afterwards.
                default:
                    return EPoiPicto.Logement;
            }
        }
    }
}
