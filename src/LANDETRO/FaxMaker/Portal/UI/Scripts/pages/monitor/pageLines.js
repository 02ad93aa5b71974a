// Fax lines page: each line with its state, the fax it carries, its debug flag and the line
// commands of the page's template.
(function () {
    var table = document.getElementById('lines');
    if (!table) {
        return;
    }
    var states = ['Idle', 'Sending', 'Receiving'];
    ajax.poll(table, function (line) {
        var commands = document.getElementById('line-commands').content.cloneNode(true);
        commands.querySelectorAll('button').forEach(function (button) {
            button.value = line.Id;
        });
        return [line.Name, line.Number, states[line.State], line.Fax, line.Debug ? 'on' : 'off', commands];
    });
})();
