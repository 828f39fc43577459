// Example: the ElementsHub's start for its business layer, with one short controller (DevicesController.cs).
using Jalsavo.ElementsHub.Business.Errors;
using Jalsavo.ElementsHub.Business.Mapper;
using Jalsavo.ElementsHub.Business.OutputFormatters;

var builder = WebApplication.CreateBuilder(args);
MapperRegistration.Register(builder.Services);
builder.Services.AddControllers(options => options.OutputFormatters.Add(new ImageOutputFormatter()));

var app = builder.Build();
app.UseGlobalExceptionHandler();
app.MapControllers();
app.Run();
