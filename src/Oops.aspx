<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><title>Power Save Report</title></head>
<body>
    <h2>Sorry, the report could not be made.</h2>
    <p><a href="HomePage.aspx">Back to the dashboard</a></p>
</body>
</html>
