using GaldeZa.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SmtpServer.Authentication;

// Host of the SMTP relay: settings come from appsettings.json beside the program, then the
// environment and the command line (e.g. --SmtpRelay:LocalPort=2525).
var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings { Args = args, ContentRootPath = AppContext.BaseDirectory });
builder.Services.AddSingleton<IEmailForwarder, SmtpEmailForwarder>();
builder.Services.AddSingleton<IUserAuthenticator, SmtpUserAuthenticator>();
builder.Services.AddHostedService<SmtpServerService>();
builder.Build().Run();
