/*
 * Turns an HttpResponseMessage into either a text message or a typed object, blocking on the body
 * read and unwrapping JSON bodies that carry a Message property. Non-success statuses end in
 * MyUserException, except when ParseHttpResponse can parse the error envelope's Message as the
 * requested type.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace JalteDor
{
    public static class HttpUtilExtension
    {
        public static void PrintSimpleHttpResponse(this HttpResponseMessage response, out String message)
        {
            if (response.IsSuccessStatusCode)
            {
                // Waits synchronously on the read, so the caller blocks until the whole body has
                // arrived.
                Task<String> oContent = response.Content.ReadAsStringAsync();
                oContent.Wait();

                if (oContent.Result != null)
                {
                    try
                    {
                        SimpleHttpResponse obj = JsonConvert.DeserializeObject<SimpleHttpResponse>(oContent.Result);
                        message = obj.Message ?? String.Empty;
                    }
                    catch (Exception)
                    {
                        // Reached when the body is not JSON of that shape, and also when it
                        // deserializes to null, since obj.Message then throws inside the try; a
                        // body of done wrapped in double quotes becomes done.
                        message = oContent.Result;

                        if (message.Length >= 2 && message.StartsWith("\"") && message.EndsWith("\""))
                        {
                            message = message.Substring(1, message.Length - 2);
                        }
                    }
                }
                else
                {
                    message = String.Empty;
                }
            }
            else
            {
                Task<String> oContent = response.Content.ReadAsStringAsync();
                oContent.Wait();

                if (oContent.Result != null)
                {
                    try
                    {
                        SimpleHttpResponse obj = JsonConvert.DeserializeObject<SimpleHttpResponse>(oContent.Result);
                        message = obj.Message;
                    }
                    catch (Exception)
                    {
                        throw new MyUserException(oContent.Result);
                    }

                    // The failure path always throws, using the envelope's Message if it has one
                    // and otherwise the response's own ToString text.
                    throw new MyUserException(message ?? response.ToString());
                }

                throw new MyUserException(response.ToString());
            }

            // Only reached on success; it turns literal backslash-r and backslash-n pairs into
            // real CR and LF characters, so a backslash-n between a and b becomes a line break.
            message = message.Replace("\\r", "\r").Replace("\\n", "\n");
        }

        public static T ParseHttpResponse<T>(this HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                Task<String> oContent = response.Content.ReadAsStringAsync();
                oContent.Wait();

                if (oContent.Result != null)
                {
                    return JsonConvert.DeserializeObject<T>(oContent.Result);
                }
                
                // Only reached when the body string is null.
                throw new MyUserException("Invalid Json data: " + oContent.Result);
            }
            else
            {
                Task<String> oContent = response.Content.ReadAsStringAsync();
                oContent.Wait();

                SimpleHttpResponse oSimpleHttpResponse = null;

                if (oContent.Result != null)
                {
                    try
                    {
                        oSimpleHttpResponse = JsonConvert.DeserializeObject<SimpleHttpResponse>(oContent.Result);
                        // An error body is treated as an envelope whose Message itself holds JSON
                        // for T, so a failed status can still return a value.
                        return JsonConvert.DeserializeObject<T>(oSimpleHttpResponse.Message);
                    }
                    catch (Exception)
                    {
                        // Uses the envelope's Message when the first parse produced an object,
                        // otherwise the raw body.
                        throw new MyUserException(oSimpleHttpResponse != null ? oSimpleHttpResponse.Message : oContent.Result);
                    }
                }
            }

            // Only reached for a failure response whose body string is null.
            throw new MyUserException(response.ToString());
        }
    }

    class SimpleHttpResponse
    {
        public String Message { get; set; }
    }
}
