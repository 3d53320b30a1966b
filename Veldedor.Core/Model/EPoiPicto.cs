/*
 * Declares twelve picto values; IntToEPoiPicto produces only Logement, Mobilité, Economie and
 * Equipement.
 */
namespace Veldedor.Core.Model
{
    public enum EPoiPicto
    {
        Logement,
        Mobilité,
        Economie,
        Equipement,
        Info,
        ANRU,
        OIN,
        NetworkInfo,
        NetworkMobilité,
        Transports,
        Connexion,
        MQV
    }
}
