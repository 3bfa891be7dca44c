// Stand-in for the device-farm server's token check, which Apply asks before it starts the
// service. It stands for a licence check, which stays in force: it always answers that the
// licence has expired.
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var app = WebApplication.CreateBuilder(args).Build();

// The unique_id that asked first for each token; another one asking for it is told the token is in use.
var holders = new ConcurrentDictionary<string, string>();

app.MapGet("/api/v1/contributors/alocation/{token}", (string token, HttpRequest request) =>
{
    string uniqueId = request.Query["unique_id"].ToString();
    return holders.GetOrAdd(token, uniqueId) == uniqueId
        ? Results.Ok(new { allocation = new { isLicenseExpired = true } })
        : Results.StatusCode(StatusCodes.Status405MethodNotAllowed);
});

app.Run();
