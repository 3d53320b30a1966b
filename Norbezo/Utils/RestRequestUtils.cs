/*
 * Wraps RestSharp's synchronous and callback-based execution so that callers get the deserialized
 * body directly or as a Task. Both paths turn a transport or deserialization error into an
 * ApplicationException that keeps the original as its inner exception.
 */
using System.Threading.Tasks;
using RestSharp;

namespace Norbezo.Utils
{
    public class RestRequestUtils
    {
        public static T Execute<T>(RestClient client, RestRequest request) where T : new()
        {
            // The new() constraint on T follows RestSharp's generic Execute, which creates the
            // object it deserializes into.
            var response = client.Execute<T>(request);

            if (response.ErrorException != null)
                throw new System.ApplicationException(
                    "Error retrieving response.  Check inner details for more info.",
                    response.ErrorException);

            return response.Data;
        }

        public static Task<T> ExecuteAsync<T>(RestClient client, RestRequest request) where T : new()
        {
            // The source bridges RestSharp's callback to a Task. The callback completes it exactly
            // once, either with the data or with the wrapped error.
            var taskCompletionSource = new TaskCompletionSource<T>();

            // The callback runs on RestSharp's thread, so a transport error is handed to the returned
            // task instead of being thrown there.
            client.ExecuteAsync<T>(request, response =>
            {
                if (response.ErrorException != null)
                    taskCompletionSource.SetException(new System.ApplicationException(
                        "Error retrieving response.  Check inner details for more info.",
                        response.ErrorException));
                else
                    taskCompletionSource.SetResult(response.Data);
            });

            // The task is returned before the request finishes and completes later, when the
            // callback runs.
            return taskCompletionSource.Task;
        }
    }
}
