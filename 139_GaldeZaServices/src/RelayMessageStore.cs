using System.Buffers;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using SmtpServer;
using SmtpServer.Mail;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace GaldeZa.Services;

/// <summary>
/// Message store the SMTP listener saves each accepted message into: it hands the envelope and the
/// raw bytes to the forwarder, and answers a transient failure when forwarding fails so the sender retries.
/// </summary>
public class RelayMessageStore : MessageStore
{
    private readonly IEmailForwarder _emailForwarder;
    private readonly ILogger<RelayMessageStore> _logger;

    public RelayMessageStore(IEmailForwarder emailForwarder, IConfiguration configuration, ILogger<RelayMessageStore> logger)
    {
        _emailForwarder = emailForwarder;
        _logger = logger;
    }

    public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
    {
        try
        {
            await _emailForwarder.ForwardEmailAsync(transaction.From, transaction.To, buffer.ToArray(), cancellationToken);
            return SmtpResponse.Ok;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Forwarding the message from {From} failed", transaction.From?.AsAddress());
            return new SmtpResponse(SmtpReplyCode.Aborted, "Relay to the upstream host failed, try again later");
        }
    }
}
