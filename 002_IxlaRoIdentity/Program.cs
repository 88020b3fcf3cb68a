using Npgsql;

namespace IxlaRo.Identity;

public sealed class Program
{
    public static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var db = NpgsqlDataSource.Create(builder.Configuration.GetConnectionString("Identity")!);
        builder.Services.AddIxlaRoIdentity(builder.Configuration, db);

        var app = builder.Build();
        app.UseIxlaRoIdentity();
        app.MapAuthEndpoints();
        app.Run();
    }
}
