// Log-on page: posts the credentials to Home/LoginUser and opens the page it answers with, or
// shows why the log-on failed.
(function () {
    var form = document.getElementById('logon');
    if (!form) {
        return;
    }
    var status = document.getElementById('logon-status');
    form.addEventListener('submit', function (e) {
        e.preventDefault();
        status.textContent = status.getAttribute('data-validating');
        var body = new URLSearchParams();
        body.append('uname', form.uname.value);
        body.append('pwd', form.pwd.value);
        body.append('rememberMe', form.rememberMe.checked);
        body.append('redirectUrl', new URLSearchParams(window.location.search).get('ReturnUrl') || '');
        ajax.send(form.action, body, function (result) {
            if (result.success) {
                window.location.href = result.data.defaultUrl;
            } else {
                status.textContent = result.data;
            }
        });
    });
})();
