using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using SmtpServer;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using GaldeZa.Services;

namespace GaldeZa.Services;

/// <summary>
/// Hosted service that builds and starts the SMTP listener from the SmtpRelay configuration
/// section.
/// </summary>
public class SmtpServerService : IHostedService
{
    private SmtpServer.SmtpServer? _smtpServer;
    private readonly IEmailForwarder _emailForwarder;
    private readonly IConfiguration _configuration;
    private readonly ILogger<SmtpServerService> _logger;
    private readonly ILoggerFactory _loggerFactory;
    private readonly IServiceProvider _serviceProvider;

    public SmtpServerService(
        IEmailForwarder emailForwarder, 
        IConfiguration configuration, 
        ILogger<SmtpServerService> logger,
        ILoggerFactory loggerFactory,
        IServiceProvider serviceProvider)
    {
        _emailForwarder = emailForwarder;
        _configuration = configuration;
        _logger = logger;
        _loggerFactory = loggerFactory;
        _serviceProvider = serviceProvider;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        // Check if SMTP authentication is configured
        var users = _configuration.GetSection("SmtpRelay:Users").Get<List<SmtpUser>>() ?? [];
        // An empty or missing SmtpRelay:Users list turns sign-in off entirely, so any client that
        // can reach the port may relay.
        bool bUseAuth = users.Count > 0;
                

        // The certificate lookup runs while the options are built, so a missing or absent
        // certificate stops startup before the server exists.
        var options = new SmtpServerOptionsBuilder()
            .ServerName("SMTP Relay")
            .Endpoint(builder =>
                builder
                    .Port(System.Convert.ToInt32(_configuration["SmtpRelay:LocalPort"]))
                    .Certificate(GetCertificate())
                    .AllowUnsecureAuthentication(false)
                    .AuthenticationRequired(bUseAuth))
            .CommandWaitTimeout(TimeSpan.FromMinutes(1))
            .Build();

        _logger.LogInformation("Starting SMTP server on port {Port}", _configuration["SmtpRelay:LocalPort"]);
        
        // Create a service provider that includes our message store and authentication
        var messageStore = new RelayMessageStore(_emailForwarder, _configuration, _loggerFactory.CreateLogger<RelayMessageStore>());
        
        // The wrapper hands the SMTP library this message store and a wrapped authenticator, and
        // defers every other type to the host's provider.
        var serviceProvider = new SimpleServiceProvider(_serviceProvider, messageStore, _loggerFactory.CreateLogger<SmtpAuthenticationProcessor>());
        
        _smtpServer = new SmtpServer.SmtpServer(options, serviceProvider);
        // The server's task runs until the server shuts down (StopAsync): it is left running, not awaited, so that the
        // host finishes starting; a listener that failed at once (port in use) still fails the start.
        var running = _smtpServer.StartAsync(CancellationToken.None);
        if (running.IsFaulted)
            await running;
        _logger.LogInformation("SMTP server started successfully");
    }

    /// <summary>
    /// Throws when the thumbprint is unset or matches no certificate in either store, since TLS
    /// cannot be served without one.
    /// </summary>
    private X509Certificate2 GetCertificate()
    {
        var thumbprint = _configuration["SmtpRelay:CertificateThumbprint"];
        if (string.IsNullOrEmpty(thumbprint))
        {
            throw new Exception("Certificate thumbprint not configured");
        }
        
        // Try LocalMachine store first (for services), then CurrentUser
        var cert = FindCertificateInStore(StoreName.My, StoreLocation.LocalMachine, thumbprint) 
                ?? FindCertificateInStore(StoreName.My, StoreLocation.CurrentUser, thumbprint);
        
        if (cert == null)
        {
            throw new Exception($"Certificate with thumbprint {thumbprint} not found in certificate stores");
        }
        
        return cert;
    }

    /// <summary>
    /// Returns the first match or null; the store is opened read-only so nothing is written back.
    /// </summary>
    private X509Certificate2? FindCertificateInStore(StoreName storeName, StoreLocation storeLocation, string thumbprint)
    {
        using var store = new X509Store(storeName, storeLocation);
        // A store the platform can't open (LocalMachine\My on Linux) holds no match, so the lookup goes on to CurrentUser.
        try { store.Open(OpenFlags.ReadOnly); } catch (System.Security.Cryptography.CryptographicException) { return null; }
        
        try
        {
            // The final false accepts certificates that fail chain validation, including expired
            // or self-signed ones.
            var certs = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
            return certs.Count > 0 ? certs[0] : null;
        }
        finally
        {
            store.Close();
        }
    }

    /// <summary>
    /// Shuts the server down: its listener closes at once, and the active sessions may finish until the host's stop
    /// timeout.
    /// </summary>
    public async Task StopAsync(CancellationToken cancellationToken)
    {
        if (_smtpServer != null)
        {
            _smtpServer.Shutdown();
            await _smtpServer.ShutdownTask.WaitAsync(cancellationToken);
            _smtpServer = null;
            _logger.LogInformation("SMTP server stopped");
        }
    }
}

// Simple service provider for SMTP server
public class SimpleServiceProvider : IServiceProvider
{
    private readonly IServiceProvider _serviceProvider;
    private readonly SmtpServer.Storage.IMessageStore _messageStore;
    private readonly SmtpServer.Authentication.IUserAuthenticator _authProcessor;

    /// <summary>
    /// Requires the host container to register IUserAuthenticator; the null-forgiving cast lets a
    /// missing registration reach the processor as null.
    /// </summary>
    public SimpleServiceProvider(IServiceProvider serviceProvider, SmtpServer.Storage.IMessageStore messageStore, ILogger<SmtpAuthenticationProcessor> logger)
    {
        _serviceProvider = serviceProvider;
        _messageStore = messageStore;
        // Create authentication processor with the main service provider
        var authenticator = (SmtpServer.Authentication.IUserAuthenticator)serviceProvider.GetService(typeof(SmtpServer.Authentication.IUserAuthenticator))!;
        _authProcessor = new SmtpAuthenticationProcessor(authenticator, logger);
    }

    public object? GetService(Type serviceType)
    {
        if (serviceType == typeof(SmtpServer.Storage.IMessageStore))
            return _messageStore;
        if (serviceType == typeof(SmtpServer.Authentication.IUserAuthenticator))
            return _authProcessor;
        
        return _serviceProvider.GetService(serviceType);
    }
}
