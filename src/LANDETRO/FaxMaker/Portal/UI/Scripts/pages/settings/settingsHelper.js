// Settings pages: sends a request to a settings action and shows its answer in the status element;
// each form with the class settings-form posts its fields to its save action.
var settingsHelper = {
    send: function (url, body, status, done) {
        ajax.send(url, body, function (result) {
            status.textContent = result.success ? 'OK' : (typeof result.data === 'string' ? result.data : status.getAttribute('data-error'));
            if (result.success && done) {
                done(result);
            }
        });
    }
};
Array.prototype.forEach.call(document.querySelectorAll('form.settings-form'), function (form) {
    form.addEventListener('submit', function (e) {
        e.preventDefault();
        settingsHelper.send(form.action, new URLSearchParams(new FormData(form)), form.querySelector('.settings-status'));
    });
});
