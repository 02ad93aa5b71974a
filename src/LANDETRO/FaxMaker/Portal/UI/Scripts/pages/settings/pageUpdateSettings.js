// Updates page: lists the available updates again (Check Now), installs them, and saves the
// options with the recipients typed apart by commas or lines.
(function () {
    var list = document.getElementById('updates-list');
    if (!list) {
        return;
    }
    var status = document.getElementById('updates-status');
    var types = JSON.parse(list.getAttribute('data-types'));
    function check() {
        settingsHelper.send(list.getAttribute('data-check'), null, status, function (result) {
            var body = list.querySelector('tbody');
            body.innerHTML = '';
            (result.data.Updates || []).forEach(function (update) {
                var row = body.insertRow();
                [update.Name, types[update.Classification], new Date(parseInt(update.ReleaseDate.substr(6), 10)).toLocaleDateString(), update.Description].forEach(function (text) {
                    row.insertCell().textContent = text;
                });
            });
        });
    }
    document.getElementById('updates-check').addEventListener('click', check);
    document.getElementById('updates-install').addEventListener('click', function () {
        settingsHelper.send(list.getAttribute('data-install'), new URLSearchParams(), status, check);
    });
    var form = document.getElementById('updates-form');
    form.addEventListener('submit', function (e) {
        e.preventDefault();
        var body = new URLSearchParams();
        new FormData(form).forEach(function (value, name) {
            (name === 'NotificationRecipients' ? value.split(/[,;\s]+/).filter(Boolean) : [value]).forEach(function (item) {
                body.append(name, item);
            });
        });
        settingsHelper.send(form.action, body, form.querySelector('.settings-status'));
    });
})();
