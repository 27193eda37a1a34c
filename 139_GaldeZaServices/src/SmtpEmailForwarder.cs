/*
 * Relays one accepted message to the configured upstream SMTP host through MailKit. It parses the
 * raw bytes into a MIME message, opens a fresh connection for each call, and sends with the
 * caller's envelope sender and recipients rather than the addresses in the message headers. Any
 * failure propagates to the caller.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using SmtpServer.Mail;

namespace GaldeZa.Services;

/// <summary>
/// Relays each accepted message, with its envelope sender and recipients, to the upstream host
/// SmtpRelay:RemoteHost on port SmtpRelay:RemotePort (TLS when that host offers it).
/// </summary>
public class SmtpEmailForwarder : IEmailForwarder
{
    private readonly IConfiguration _configuration;
    private readonly ILogger<SmtpEmailForwarder> _logger;

    public SmtpEmailForwarder(IConfiguration configuration, ILogger<SmtpEmailForwarder> logger)
    {
        _configuration = configuration;
        _logger = logger;
    }

    public async Task ForwardEmailAsync(IMailbox from, IEnumerable<IMailbox> to, byte[] message, CancellationToken cancellationToken)
    {
        var host = _configuration["SmtpRelay:RemoteHost"]!;
        // A missing RemotePort gives 0 from Convert.ToInt32, while a non-numeric value throws
        // FormatException before any connection is made.
        var port = System.Convert.ToInt32(_configuration["SmtpRelay:RemotePort"]);
        // Recipients become bare addresses with empty display names, in the order the envelope
        // lists them.
        var recipients = to.Select(m => new MailboxAddress(string.Empty, m.AsAddress())).ToList();

        using var stream = new MemoryStream(message);
        var mimeMessage = await MimeMessage.LoadAsync(stream, cancellationToken);

        using var client = new SmtpClient();
        await client.ConnectAsync(host, port, SecureSocketOptions.Auto, cancellationToken);
        await client.SendAsync(mimeMessage, new MailboxAddress(string.Empty, from.AsAddress()), recipients, cancellationToken);
        // Passing true sends QUIT before the connection closes.
        await client.DisconnectAsync(true, cancellationToken);

        _logger.LogInformation("Relayed message from {From} to {Count} recipient(s) via {Host}:{Port}", from.AsAddress(), recipients.Count, host, port);
    }
}
