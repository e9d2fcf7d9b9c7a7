/*
 * Builds the web app with services registered by HostSetup, maps the controllers, then runs it.
 */
using Lordetro.Em2s.Configuration.Host;

var builder = WebApplication.CreateBuilder(args);

HostSetup.ConfigureServices(builder.Services, builder.Configuration);

var app = builder.Build();

app.MapControllers();

app.Run();
