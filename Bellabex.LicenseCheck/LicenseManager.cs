namespace Bellabex.LicenseCheck
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Net;
    using Newtonsoft.Json.Linq;
    using RestSharp;
    using Rights;

    /// <summary>
    ///     Classe de gestion des droits, achats, licences et numéros de série
    /// </summary>
    public static class LicenseManager
    {
        /// <summary>
        ///     Le RestClient (le réglage LicenceServiceUrl remplace WebServiceUrl quand il est défini)
        /// </summary>
        private static readonly RestClient RestClient = new RestClient(ConfigurationManager.AppSettings["LicenceServiceUrl"] ?? WebServiceUrl);

        /// <summary>
        ///     L'url du web service destiné au traitement du contrôle des achats et licences
        /// </summary>
        public const string WebServiceUrl = "https://dev.service-host.example/api/";

        /// <summary>
        ///     Execute la requête spécifiée
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <returns></returns>
        private static T Execute<T>(RestRequest request)
            where T : new()
        {
            // Appel billing
            ServicePointManager.SecurityProtocol |=
                SecurityProtocolType.Tls |
                SecurityProtocolType.Tls11 |
                SecurityProtocolType.Tls12;
            // The TLS flags are OR-ed into the process-wide ServicePointManager setting before
            // each call. This adds TLS 1.0, 1.1 and 1.2 without removing protocols other code
            // enabled. On .NET Framework 4.5.2, TLS 1.2 is not always on by default.
            try
            {
                // RestClient is one static instance shared by every call in this class, so all
                // requests go to WebServiceUrl with relative resources such as "login" or
                // "checks".
                var response = RestClient.Execute<T>(request);
                if (response.ErrorException != null)
                    throw new ApplicationException("Error retrieving response.  Check inner details for more info.", response.ErrorException);
                // Data is whatever RestSharp deserialised into T. It may be null if the body did
                // not map, which is a different outcome from the new T() returned on exceptions.
                return response.Data;
            }
            catch (Exception e)
            {
                // Every failure ends here, whether a transport error, a bad status rethrown above
                // or a deserialisation fault. The caller gets a fresh T and cannot tell it apart
                // from a default instance, so check fields such as Success rather than expecting
                // an exception.
                return new T();
            }
        }

        /// <summary>
        /// L'email et mot de passe spécifiés pour générer une session
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="email"></param>
        /// <param name="password"></param>
        public static T logLevel_1<T>(string email, string password) where T : GenericRights, new()
        {
            var GenericRight = new T();
            var id = GenericRight.Id;

            // The body is serialised as JSON by AddBody because RequestFormat is set to Json on
            // the request.
            var authRequest = new AuthRequest
            {
                email = email,
                password = password
            };

            // Create a request using a URL that can receive a post.
            var request = new RestRequest("login")
            {
                Method = Method.POST,
                RequestFormat = DataFormat.Json
            };
            request.AddBody(authRequest);


            // Appel billing

            ServicePointManager.SecurityProtocol |=
                SecurityProtocolType.Tls |
                SecurityProtocolType.Tls11 |
                SecurityProtocolType.Tls12;
            try
            {
                var response = RestClient.Post(request);
                // The body is parsed before ErrorException is checked. If Content is null or not
                // JSON, Parse throws first and the catch below returns a fresh T.
                dynamic results = JObject.Parse(response.Content);

                if (response.ErrorException != null)
                    throw new ApplicationException("Error retrieving response.  Check inner details for more info.", response.ErrorException);

                // The dynamic value is assigned through the GenericRights view. success must
                // convert to the Success property's type at runtime, or a binder exception sends
                // control to the catch.
                var databaseHolder = (GenericRights)GenericRight;
                databaseHolder.Success = results.success;

                // The list is replaced, not appended to, so the returned instance holds only the
                // businesses from this response.
                GenericRight.Business = new List<Rights.Business>();
                // results.business must exist and expose Count. If it is missing, the dynamic
                // access throws and the whole result, including Success, is replaced by a fresh T.
                for (var i = 0; i < results.business.Count; i++)
                {
                    var g = new Rights.Business();
                    g.Id = results.business[i].id;
                    // Every business must carry a licence object with a hash. A single business
                    // without one throws here and discards every entry already added.
                    g.Hash = results.business[i].licence.hash;
                    g.Name = results.business[i].name;
                    GenericRight.Business.Add(g);
                }

                return GenericRight;

            }
            catch (Exception e)
            {
                return new T();
            }



        }

        /// <summary>
        /// le hash affiché dans l'espace client espace mon compte de chaque business spécifié pour générer une session
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="hash"></param>
        /// <param name="id"></param>
        public static T logLevel_2<T>(string hash, int id) where T : GenericRights, new()
        {
            // Only the hash, the business id and the terminal data reach the server. The returned
            // rights come entirely from deserialising the response into T.
            var GenericRight = new T();
            // entrer le token terminal de la machine sur laquelle on execute le programme

            var authRequestLevel2 = new AuthRequestLevel2
            {
                key = hash,
                business = id,
                version = "",
                terminal = new AuthRequestLevel2.TerminalData
                {
                    model = "FG PC",
                    token = Utils.GetMacAddress().ToString()
                }
            };

            // Create a request using a URL that can receive a post.
            var request = new RestRequest("subscribe")
            {
                Method = Method.POST,
                RequestFormat = DataFormat.Json
            };
            // The terminal is identified by the machine's MAC address as a string, so the same key
            // on another network adapter is seen as another terminal.
            request.AddBody(authRequestLevel2);


            // Note you are now setting the type as part of the Execute method on the client
            return Execute<T>(request);

        }


        /// <summary>
        ///     Récupère les droits en activant une licence sur le terminal
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static T SubscribeTo<T>(string authenticationKey) where T : GenericRights, new()
        {
            // The application is taken from the Id of a newly constructed T, so each GenericRights
            // subtype must set its own Id in its constructor.
            var GenericRight = new T();
            // Application associée à la descendance du type T
            var applicationId = GenericRight.Id;

            // CA ne parle pas de terminal Token
            var licenseRequest = new LicenseRequest
            {
                key = authenticationKey,
                application_id = applicationId,
                terminal = new LicenseRequest.TerminalData
                {
                    mac = Utils.GetMacAddress().ToString()
                }
            };

            // Create a request using a URL that can receive a post.
            var request = new RestRequest("subscribes")
            {
                Method = Method.POST,
                RequestFormat = DataFormat.Json
            };
            // This posts to "subscribes", which activates a licence on this terminal. CheckRights
            // sends the same body to "checks", which activates none.
            request.AddBody(licenseRequest);


            // Note you are now setting the type as part of the Execute method on the client
            return Execute<T>(request);
        }

        /// <summary>
        /// The body is identical to SubscribeTo, but it posts to "subscribe" instead of
        /// "subscribes". The resource name is the only difference between the two methods.
        /// </summary>
        public static T SubscribeToUnlimitedDevices<T>(string authenticationKey) where T : GenericRights, new()
        {
            var GenericRight = new T();
            // Application associée à la descendance du type T
            var applicationId = GenericRight.Id;

            // CA ne parle pas de terminal Token
            var licenseRequest = new LicenseRequest
            {
                key = authenticationKey,
                application_id = applicationId,
                terminal = new LicenseRequest.TerminalData
                {
                    mac = Utils.GetMacAddress().ToString()
                }
            };

            // Create a request using a URL that can receive a post.
            var request = new RestRequest("subscribe")
            {
                Method = Method.POST,
                RequestFormat = DataFormat.Json
            };
            request.AddBody(licenseRequest);


            // Note you are now setting the type as part of the Execute method on the client
            return Execute<T>(request);
        }

        /// <summary>
        ///     Récupère les droits sans activer une nouvelle licence sur le terminal
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static T CheckRights<T>(string authenticationKey) where T : GenericRights, new()
        {
            var GenericRight = new T();
            // Application associée à la descendance du type T
            var applicationId = GenericRight.Id;

            // CA ne parle pas de terminal Token
            var licenseRequest = new LicenseRequest
            {
                key = authenticationKey,
                application_id = applicationId,
                terminal = new LicenseRequest.TerminalData
                {
                    mac = Utils.GetMacAddress().ToString()
                }
            };

            // Create a request using a URL that can receive a post.
            var request = new RestRequest("checks")
            {
                Method = Method.POST,
                RequestFormat = DataFormat.Json
            };

            // The body matches SubscribeTo, so the server tells a check from an activation only by
            // the "checks" resource.
            request.AddBody(licenseRequest);

            // Note you are now setting the type as part of the Execute method on the client
            return Execute<T>(request);
        }

        /// <summary>
        ///     Libère une licence du terminal
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// Obsolète calcul basé sur session -> Utiliser UnSubscribe
        [Obsolete("Obsolete. Utiliser UnSubscribe")]
        public static T UnSubscribeTo<T>(string authenticationKey) where T : GenericRights, new()
        {
            var GenericRight = new T();
            // Application associée à la descendance du type T
            var applicationId = GenericRight.Id;

            // CA ne parle pas de terminal Token
            var licenseRequest = new LicenseRequest
            {
                key = authenticationKey,
                application_id = applicationId,
                terminal = new LicenseRequest.TerminalData
                {
                    mac = Utils.GetMacAddress().ToString()
                }
            };

            // Create a request using a URL that can receive a post.
            var request = new RestRequest("unsubscribes")
            {
                Method = Method.POST,
                RequestFormat = DataFormat.Json
            };
            // This posts to "unsubscribes". UnSubscribe sends the same body to "unsubscribe", the
            // resource this attribute points callers to.
            request.AddBody(licenseRequest);


            // Note you are now setting the type as part of the Execute method on the client
            return Execute<T>(request);
        }
        /// <summary>
        ///     Libère une licence du terminal
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static T UnSubscribe<T>(string authenticationKey) where T : GenericRights, new()
        {
            var GenericRight = new T();
            // Application associée à la descendance du type T
            var applicationId = GenericRight.Id;

            // CA ne parle pas de terminal Token
            var licenseRequest = new LicenseRequest
            {
                key = authenticationKey,
                application_id = applicationId,
                terminal = new LicenseRequest.TerminalData
                {
                    mac = Utils.GetMacAddress().ToString()
                }
            };

            // Create a request using a URL that can receive a post.
            var request = new RestRequest("unsubscribe")
            {
                Method = Method.POST,
                RequestFormat = DataFormat.Json
            };
            // The singular "unsubscribe" resource is the one used by the non-obsolete release
            // path.
            request.AddBody(licenseRequest);


            // Note you are now setting the type as part of the Execute method on the client
            return Execute<T>(request);
        }
        /// <summary>
        ///     Libère une licence du terminal
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// Obsolète calcul basé sur session -> Utiliser UnSubscribe
        [Obsolete("Obsolete. Utiliser UnSubscribe")]
        public static T UnSubscribeTo<T>() where T : GenericRights, new()
        {
            var GenericRight = new T();
            // Application associée à la descendance du type T
            var applicationId = GenericRight.Id;

            // CA ne parle pas de terminal Token
            var licenseRequest = new LicenseRequest
            {
                application_id = applicationId,
                terminal = new LicenseRequest.TerminalData
                {
                    mac = Utils.GetMacAddress().ToString()
                }
            };


            // The application id of a fresh T picks which locally stored encrypted key is sent.
            // Ids 3 and 5, and any id not listed, post the request with no key set.
            switch (applicationId)
            {
                case 1:
                    licenseRequest.key = Utils.DecryptAndGetMediaSceneKey();
                    // An empty or null stored key returns a fresh T at once, with no network call,
                    // so a missing local key looks the same as a failed call.
                    if (string.IsNullOrEmpty(licenseRequest.key))
                        return new T();
                    break;
                case 2:
                    // Id 2 reads the launcher key. Id 4 below reads the launcher V2 key, so the
                    // two ids must not be swapped.
                    licenseRequest.key = Utils.DecryptAndGetLauncherKey();
                    if (string.IsNullOrEmpty(licenseRequest.key))
                        return new T();
                    break;
                case 3:
                    break;
                case 4:
                    licenseRequest.key = Utils.DecryptAndGetLauncherV2Key();
                    if (string.IsNullOrEmpty(licenseRequest.key))
                        return new T();
                    break;
                case 5:
                    break;
            }

            // Create a request using a URL that can receive a post.
            var request = new RestRequest("unsubscribes")
            {
                Method = Method.POST,
                RequestFormat = DataFormat.Json
            };
            // If the key was taken from local storage above, this reaches the server only when
            // that key was non-empty, except for ids without a stored key.
            request.AddBody(licenseRequest);


            // Note you are now setting the type as part of the Execute method on the client
            return Execute<T>(request);
        }

        /// <summary>
        ///     Récupère les droits depuis une clef de registre du terminal
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static T CheckRights<T>() where T : GenericRights, new()
        {
            var GenericRight = new T();
            // Application associée à la descendance du type T
            var applicationId = GenericRight.Id;

            // CA ne parle pas de terminal Token
            var licenseRequest = new LicenseRequest
            {
                application_id = applicationId,
                terminal = new LicenseRequest.TerminalData
                {
                    mac = Utils.GetMacAddress().ToString()
                }
            };


            // Same key selection as in the parameterless UnSubscribeTo. A change to the id-to-key
            // mapping needs to be made in both switches.
            switch (applicationId)
            {
                case 1:
                    licenseRequest.key = Utils.DecryptAndGetMediaSceneKey();
                    // With no stored key for this application, rights are not queried, and the
                    // caller receives a default T.
                    if (string.IsNullOrEmpty(licenseRequest.key))
                        return new T();
                    break;
                case 2:
                    licenseRequest.key = Utils.DecryptAndGetLauncherKey();
                    if (string.IsNullOrEmpty(licenseRequest.key))
                        return new T();
                    break;
                case 3:
                    break;
                case 4:
                    licenseRequest.key = Utils.DecryptAndGetLauncherV2Key();
                    if (string.IsNullOrEmpty(licenseRequest.key))
                        return new T();
                    break;
                case 5:
                    break;
            }

            // Create a request using a URL that can receive a post.
            var request = new RestRequest("checks")
            {
                Method = Method.POST,
                RequestFormat = DataFormat.Json
            };
            // As with the other calls, errors are swallowed by Execute, and a failed check yields
            // a default T.
            request.AddBody(licenseRequest);

            // Note you are now setting the type as part of the Execute method on the client
            return Execute<T>(request);
        }
    }
}
