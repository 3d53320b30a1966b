/*
 * One entry of GenericRights.Business: an integer id, a hash and a name.
 */
namespace Bellabex.LicenseCheck.Rights
{
    public class Business
    {
        public int Id { get; set; }
        public string Hash { get; set; }
        public string Name { get; set; }
    }
}
