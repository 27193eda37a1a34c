/*
 * Checks SMTP login credentials against the SmtpRelay:Users configuration list, the same list
 * whose entries make the relay service require authentication. The list is read again on each
 * attempt, and the attempt, the number of configured users and the outcome are each logged.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using SmtpServer.Authentication;
using SmtpServer;

namespace GaldeZa.Services;

public class SmtpUserAuthenticator : IUserAuthenticator
{
    private readonly IConfiguration _configuration;
    private readonly ILogger<SmtpUserAuthenticator> _logger;

    public SmtpUserAuthenticator(IConfiguration configuration, ILogger<SmtpUserAuthenticator> logger)
    {
        _configuration = configuration;
        _logger = logger;
    }

    public Task<bool> AuthenticateAsync(ISessionContext context, string user, string password, CancellationToken token)
    {
        _logger.LogInformation("Authentication attempt for user: {User}", user);
        
        // A missing section binds to null and becomes an empty list, so every attempt then fails.
        var users = _configuration.GetSection("SmtpRelay:Users").Get<List<SmtpUser>>() ?? [];
        
        _logger.LogInformation("Found {Count} configured users", users.Count);
        
        // Username matches ignore case but passwords must match exactly; with duplicate usernames,
        // any matching entry passes.
        var authenticated = users.Any(u => 
            string.Equals(u.Username, user, StringComparison.OrdinalIgnoreCase) && 
            string.Equals(u.Password, password, StringComparison.Ordinal));
            
        _logger.LogInformation("Authentication {Result} for user: {User}", 
            authenticated ? "succeeded" : "failed", user);
        
        return Task.FromResult(authenticated);
    }

    public Task<bool> AuthenticateAsync(ISessionContext context, string user, string password)
    {
        return AuthenticateAsync(context, user, password, CancellationToken.None);
    }

}

public class SmtpUser
{
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
}
