/*
 * Contract for asynchronously forwarding raw message bytes from a sender to recipients.
 */
using SmtpServer.Mail;

namespace GaldeZa.Services;

public interface IEmailForwarder
{
    Task ForwardEmailAsync(IMailbox from, IEnumerable<IMailbox> to, byte[] message, CancellationToken cancellationToken);
}
