namespace Bellabex.LicenseCheck.Rights
{
    using System.Collections.Generic;

    /// <summary>
    ///     Droits d'une application : chaque descendant fixe son Id dans son constructeur
    /// </summary>
    public class GenericRights
    {
        public int Id { get; protected set; }
        public bool Success { get; set; }
        public List<Business> Business { get; set; }
    }
}
