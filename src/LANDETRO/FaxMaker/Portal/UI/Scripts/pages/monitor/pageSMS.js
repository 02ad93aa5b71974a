// SMS page: the devices that send SMS.
(function () {
    var table = document.getElementById('sms-devices');
    if (table) {
        ajax.poll(table, function (device) {
            return [device.Name, device.Number, device.Status];
        });
    }
})();
