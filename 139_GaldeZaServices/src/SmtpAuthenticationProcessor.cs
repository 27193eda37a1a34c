using Microsoft.Extensions.Logging;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.Net;

namespace GaldeZa.Services;

/// <summary>
/// The authenticator the SMTP listener calls: it passes each sign-in to the host's authenticator
/// and logs a refused one with the client's address.
/// </summary>
public class SmtpAuthenticationProcessor : IUserAuthenticator
{
    private readonly IUserAuthenticator _authenticator;
    private readonly ILogger<SmtpAuthenticationProcessor> _logger;

    public SmtpAuthenticationProcessor(IUserAuthenticator authenticator, ILogger<SmtpAuthenticationProcessor> logger)
    {
        _authenticator = authenticator;
        _logger = logger;
    }

    public async Task<bool> AuthenticateAsync(ISessionContext context, string user, string password, CancellationToken cancellationToken)
    {
        var authenticated = await _authenticator.AuthenticateAsync(context, user, password, cancellationToken);
        if (!authenticated)
        {
            context.Properties.TryGetValue(EndpointListener.RemoteEndPointKey, out var remote);
            _logger.LogWarning("Refused sign-in for user {User} from {Remote}", user, remote);
        }
        return authenticated;
    }
}
